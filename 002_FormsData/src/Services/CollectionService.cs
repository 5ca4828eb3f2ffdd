using Forms.Common.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Forms.Data.Services
{
    public class CollectionService
    {
        /// <summary>
        /// Posts with an empty body; the sync time is sent in the query at second precision without
        /// a time zone marker, in the invariant culture whatever the device's calendar.
        /// </summary>
        public async Task<List<CollectionModel>> GetCollectionsAsync(DateTime lastSynced)
        {
            return await MobileHttp.PostJsonWithTokenAsync<List<CollectionModel>>("api/collection/lists?lastSynced=" + lastSynced.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
        }
    }
}
