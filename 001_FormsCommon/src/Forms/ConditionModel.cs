/*
 * sqlite-net row keyed by ConditionID. Observations is excluded from the mapping and starts null,
 * so it must be filled separately.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace Forms.Common.Forms
{
    public class ConditionModel
    {
        [PrimaryKey]
        public int ConditionID { get; set; }
        public int EventID { get; set; }
        [Ignore]
        public List<ObservationModel> Observations { get; set; }
}
}
