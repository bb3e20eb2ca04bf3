using Microsoft.EntityFrameworkCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Talrenia.Common.EFCore
{
    /// <summary>
    /// One of the host context's DbSets seen under the interface type T; queries run against the
    /// host's table.
    /// </summary>
    public class GenericDbSet<T> : IQueryable<T> where T : class
    {
        private readonly DbContext context;
        private readonly IQueryable<T> set;

        public GenericDbSet(DbContext context, IQueryable<T> set)
        {
            this.context = context;
            this.set = set;
        }

        /// <summary>
        /// A new, untracked instance of the host's entity class.
        /// </summary>
        public T New()
        {
            return (T)Activator.CreateInstance(set.ElementType);
        }

        public void Add(T entity)
        {
            context.Add(entity);
        }

        public void Remove(T entity)
        {
            context.Remove(entity);
        }

        #region IQueryable
        public Type ElementType => set.ElementType;
        public Expression Expression => set.Expression;
        public IQueryProvider Provider => set.Provider;
        public IEnumerator<T> GetEnumerator() => set.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        #endregion
    }
}
