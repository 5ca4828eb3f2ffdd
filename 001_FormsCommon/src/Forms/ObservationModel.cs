/*
 * sqlite-net row keyed by ObsevationID, holding type and value strings plus two integer IDs, with
 * no logic.
 */
using Newtonsoft.Json;
using SQLite;

namespace Forms.Common.Forms
{
    public class ObservationModel
    {
        [PrimaryKey]
        public int ObsevationID { get; set; }
        public int ConditionID { get; set; }
        public int QuestionID { get; set; }
        public string ObservationType { get; set; }
        public string Value { get; set; }
    }
}
