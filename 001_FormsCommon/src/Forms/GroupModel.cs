/*
 * sqlite-net row for a form group. Its settings are stored as a JSON string in OptionsRaw and read
 * through Options, and Questions is unmapped and starts as an empty list.
 */
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace Forms.Common.Forms
{
    public class GroupModel
    {
        [PrimaryKey]
        public int FormGroupID { get; set; }
        public int FormID { get; set; }
        public string Title { get; set; }        
        public int Order { get; set; }
        public bool IsHeader { get; set; }
        public string Type { get; set; }        
        public string OptionsRaw { get; set; }
        Dictionary<string, string> _options;
        [Ignore]
        public Dictionary<string, string> Options
        {
            // Parses OptionsRaw on first access and caches the result, so later changes to
            // OptionsRaw are not seen. When OptionsRaw is blank, each call returns a new empty
            // dictionary, so entries added to it are lost.
            get
            {
                if (_options == null && !string.IsNullOrWhiteSpace(OptionsRaw))
                {
                    _options = JsonConvert.DeserializeObject<Dictionary<string, string>>(OptionsRaw);
                }

                return _options ?? new Dictionary<string, string>();
            }
        }

        [Ignore]
        public List<QuestionModel> Questions { get; set; }

        public GroupModel()
        {
            Questions = new List<QuestionModel>();
        }
    }
}
