/*
 * Stores the navigation tree in SQLite and reads it one level at a time. Each item gets its
 * key/value properties and a count of the user's open submissions. Items point to their parent
 * through ParentID, and root items have no parent and are filtered by group. An item with a
 * TemplateID counts its own incomplete submissions. An item without one sums the counts of its
 * children, recursing as deep as needed.
 */
using System.Threading.Tasks;
using Forms.Common.Navigation;
using SQLite;
using System.Collections.Generic;
using System;
using System.Linq;
using Forms.Data.Entities.Models;

namespace Forms.Data.Entities
{
    public class NavigationData
    {
        private readonly SQLiteAsyncConnection _database;

        public NavigationData(SQLiteAsyncConnection database)
        {
            _database = database;
        }

        public async Task InsertOrReplaceAsync(NavigationItemModel item)
        {
            await _database.InsertOrReplaceAsync(item);

            // Properties go into their own table, one row per dictionary entry, keyed by
            // NavigationItemID.
            if (item.Properties != null)
            {
                foreach (var p in item.Properties)
                {
                    var entity = new NavigationItemPropertyModel
                    {
                        NavigationItemID = item.ID,
                        Key = p.Key,
                        Value = p.Value
                    };

                    await _database.InsertOrReplaceAsync(entity);
                }
            }
        }

        public async Task<List<NavigationItemModel>> GetItemsForParent(int? parentID, int[] groups, int userID)
        {
            List<NavigationItemModel> res;

            if (parentID != null)
            {
                // With a parent given, groups are not used, so only the root level is filtered by
                // group.
                res = await _database.QueryAsync<NavigationItemModel>("SELECT * FROM NavigationItemModel WHERE ParentID = ?", parentID);
            }
            else
            {
                // Builds the IN list, so groups {3, 7} gives "3,7".
                var items = string.Join(",", groups.Select(s => s.ToString()));
                res = await _database.QueryAsync<NavigationItemModel>("SELECT * FROM NavigationItemModel WHERE ParentID IS NULL AND GroupID IN (" + items + ")");
            }

            foreach (NavigationItemModel item in res)
            {
                item.OpenSubmissions = await SumOpenSubmissionsAsync(item, userID);

                var collection = await _database.QueryAsync<NavigationItemPropertyModel>($"SELECT * FROM {nameof(NavigationItemPropertyModel)} WHERE {nameof(NavigationItemPropertyModel.NavigationItemID)} = {item.ID}");

                // ToDictionary throws if one item has two rows with the same Key.
                item.Properties = collection.ToDictionary(k => k.Key, v => v.Value);
            }

            return res;
        }

        private async Task<int> SumOpenSubmissionsAsync(NavigationItemModel item, int userID)
        {
            var items = await _database.QueryAsync<NavigationItemModel>("SELECT * FROM NavigationItemModel WHERE ParentID = ?", item.ID);

            var count = 0;

            // A templated item counts only its own open submissions for this user, and its
            // children are never visited.
            if (item.TemplateID != null)
            {
                return await _database.Table<SubmissionModel>().Where(w => w.FormID.Equals(item.TemplateID.Value) && w.NavigationID == item.ID && !w.Complete && w.CreatedBy == userID).CountAsync();
            }

            foreach (var sub in items)
            {
                if (sub.TemplateID != null)
                {
                    count += await _database.Table<SubmissionModel>().Where(w => w.FormID.Equals(sub.TemplateID.Value) && w.NavigationID == sub.ID && !w.Complete && w.CreatedBy == userID).CountAsync();
                }
                else
                {
                    // For example, a folder whose two form children hold 2 and 1 open submissions,
                    // plus a subfolder totalling 3, yields 6.
                    count += await SumOpenSubmissionsAsync(sub, userID);
                }
            }

            return count;
        }

        public async Task DeleteAll()
        {
            // Property rows are cleared before the items they belong to.
            await _database.ExecuteAsync("DELETE FROM NavigationItemPropertyModel");
            await _database.ExecuteAsync("DELETE FROM NavigationItemModel");
        }
    }
}
