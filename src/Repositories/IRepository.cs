using Garretor.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Garretor.Repositories
{
    public interface IRepository
    {
        /// <summary>
        /// Stores the entity and returns it with its Id and CreationTime set.
        /// </summary>
        Task<T> InsertAsync<T>(T entity) where T : Entity;

        /// <summary>
        /// Writes the row with the entity's Id and returns the number of rows changed.
        /// </summary>
        Task<int> UpdateAsync<T>(T entity) where T : Entity;

        /// <summary>
        /// Returns one page of the matching rows in the given order, pageIndex counting from 1, and
        /// the count of all matching rows.
        /// </summary>
        Task<(List<T>, int)> GetListAndCountAsync<T>(Expression<Func<T, bool>> predicate, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy, int pageIndex, int pageSize) where T : Entity;
    }
}
