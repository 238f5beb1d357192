/*
 * Binds the generic IRepository to one entity type T. Each call is forwarded unchanged, so Id
 * generation, CreationTime and paging follow the repository passed in.
 */
using Garretor.Entities;
using Garretor.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Garretor.Dispenser.Managers.SQLiteManagers
{
    /// <summary>
    /// Hands the manager's calls on to the repository.
    /// </summary>
    public class SQLiteManager<T> : ISQLiteManager<T> where T : Entity
    {
        private readonly IRepository _repository;

        public SQLiteManager(IRepository repository)
        {
            _repository = repository;
        }

        public Task<T> InsertAsync(T entity)
        {
            return _repository.InsertAsync(entity);
        }

        public Task<(List<T>, int)> GetListAndCountAsync(Expression<Func<T, bool>> predicate, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy, int pageIndex, int pageSize)
        {
            // The predicate filters before paging, and the returned count covers every match, not
            // just this page.
            return _repository.GetListAndCountAsync(predicate, orderBy, pageIndex, pageSize);
        }
    }
}
