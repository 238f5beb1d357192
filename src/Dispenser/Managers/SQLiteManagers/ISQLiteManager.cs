/*
 * Typed insert and paged query for one entity type, carried out by SQLiteManager over a
 * repository.
 */
using Garretor.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Garretor.Dispenser.Managers.SQLiteManagers
{
    public interface ISQLiteManager<T> where T : Entity
    {
        Task<T> InsertAsync(T entity);

        /// <summary>
        /// pageIndex counts from 1; the int is the count of all matching rows.
        /// </summary>
        Task<(List<T>, int)> GetListAndCountAsync(Expression<Func<T, bool>> predicate, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy, int pageIndex, int pageSize);
    }
}
