/*
 * sqlite-net row for a question. Events is unmapped and starts null, and Options parses the JSON
 * in OptionsRaw the same way GroupModel does.
 */
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace Forms.Common.Forms
{
    public class QuestionModel
    {
        [PrimaryKey]
        public int FormQuestionID { get; set; }
        public int FormGroupID { get; set; }
        public int FormID { get; set; }       
        public string FormTypeID { get; set; }
        public int Order { get; set; }
        public string OptionsRaw { get; set; }

        [Ignore]
        public List<EventModel> Events { get; set; }

        Dictionary<string, string> _options;
        [Ignore]
        public Dictionary<string, string> Options
        {
            // Deserializes once and caches the result. A raw value of "null" leaves the cache
            // null, so parsing repeats on each call, and malformed JSON makes JsonConvert throw.
            get 
            {
                if (_options == null && !string.IsNullOrWhiteSpace(OptionsRaw))
                {
                    _options = JsonConvert.DeserializeObject<Dictionary<string, string>>(OptionsRaw);
                }

                return _options ?? new Dictionary<string, string>();
            }
        }        
    }
}
