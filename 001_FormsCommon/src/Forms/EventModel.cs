/*
 * sqlite-net row for an event, keyed by ID. Conditions is left out of the mapping and stays null
 * until assigned, since no constructor sets it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace Forms.Common.Forms
{
    public class EventModel
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int QuestionID { get; set; }
        public string Property { get; set; }
        public string Value { get; set; }
        [Ignore]
        public List<ConditionModel> Conditions { get; set; }
    }
}
