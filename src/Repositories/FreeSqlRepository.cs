/*
 * Implements IRepository over IFreeSql. Every call runs on the thread pool through Run, which logs
 * any exception and rethrows it, so the returned task faults. Inserts take their Id from the
 * IIDGenerator and the local time as CreationTime.
 */
using Garretor.Distributed.ID;
using Garretor.Entities;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Garretor.Repositories
{
    public class FreeSqlRepository : IRepository
    {
        private readonly IFreeSql _freeSql;
        private readonly IIDGenerator<long> _idGenerator;
        private readonly ILogger<FreeSqlRepository> _logger;

        public FreeSqlRepository(IFreeSql freeSql, IIDGenerator<long> idGenerator, ILogger<FreeSqlRepository> logger)
        {
            _freeSql = freeSql;
            _idGenerator = idGenerator;
            _logger = logger;
        }

        /// <summary>
        /// Gives the entity a new Id, unless its Id carries DisableIdGeneration.
        /// </summary>
        public Task<T> InsertAsync<T>(T entity) where T : Entity
        {
            return Run(() =>
            {
                // The attribute is looked up on the Id property as T exposes it, so an entity that
                // overrides Id with DisableIdGeneration keeps the Id the caller set.
                if (!Attribute.IsDefined(typeof(T).GetProperty(nameof(Entity.Id)), typeof(DisableIdGenerationAttribute)))
                {
                    entity.Id = _idGenerator.Create();
                }
                // Any CreationTime the caller set is overwritten with local time on every insert.
                entity.CreationTime = DateTime.Now;
                _freeSql.Insert(entity).ExecuteAffrows();
                return entity;
            });
        }

        public Task<int> UpdateAsync<T>(T entity) where T : Entity
        {
            // Matches the row by the entity's Id and writes its other columns; the result is 0
            // when no row has that Id.
            return Run(() => _freeSql.Update<T>().SetSource(entity).ExecuteAffrows());
        }

        public Task<(List<T>, int)> GetListAndCountAsync<T>(Expression<Func<T, bool>> predicate, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy, int pageIndex, int pageSize) where T : Entity
        {
            return Run(() =>
            {
                // Every matching row is loaded, then ordered and paged in memory. For example,
                // pageIndex 2 with pageSize 10 skips 10 and takes rows 11 to 20, and pageIndex 0
                // skips nothing because Skip treats a negative count as zero.
                var rows = _freeSql.Select<T>().Where(predicate).ToList();
                var page = orderBy(rows.AsQueryable()).Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
                return (page, rows.Count);
            });
        }

        private Task<TResult> Run<TResult>(Func<TResult> work)
        {
            return Task.Run(() =>
            {
                try
                {
                    return work();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message);
                    // A bare throw keeps the original stack trace.
                    throw;
                }
            });
        }
    }
}
