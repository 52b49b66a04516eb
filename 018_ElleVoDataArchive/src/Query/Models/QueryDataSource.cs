using System.Collections.Generic;
using System.Linq;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>
    /// A recorded data source of one session, as a tree node: its database id, its parent's id and
    /// its children. <see cref="None"/> stands for "no source" in selection lists.
    /// </summary>
    public class QueryDataSource
    {
        public static readonly QueryDataSource None = new QueryDataSource(0, "None", null, null, new List<QueryDataSource>());

        public QueryDataSource(int id, string name, int? parentId, DbObservationType? dbObservationType, IEnumerable<QueryDataSource> children)
        {
            Id = id;
            Name = name;
            ParentId = parentId;
            DbObservationType = dbObservationType;
            Children = children.ToList();
            foreach (var child in Children)
                child.Parent = this;
        }

        public int Id { get; }

        public string Name { get; }

        public int? ParentId { get; }

        public DbObservationType? DbObservationType { get; }

        public QueryDataSource Parent { get; private set; }

        public List<QueryDataSource> Children { get; }

        /// <summary>This source and all its descendants, parents before children.</summary>
        public IEnumerable<QueryDataSource> All => new[] { this }.Concat(Children.SelectMany(c => c.All));

        public override string ToString() => Name;
    }

    public static class Helpers
    {
        /// <summary>
        /// The descendants of the source with the given id, each rebuilt with its own children.
        /// </summary>
        public static IEnumerable<QueryDataSource> Hierarchize(IEnumerable<QueryDataSource> elements, int parentId)
        {
            var families = elements.Where(s => s.ParentId.HasValue).ToLookup(s => s.ParentId.Value);
            System.Func<int, IEnumerable<QueryDataSource>> childrenOf = null;
            childrenOf = id => families[id].Select(x => new QueryDataSource(x.Id, x.Name, x.ParentId, x.DbObservationType, childrenOf(x.Id))).ToList();
            return childrenOf(parentId);
        }
    }
}
