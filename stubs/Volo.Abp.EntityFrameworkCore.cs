// Stand-in for ABP's Volo.Abp.EntityFrameworkCore package, which is not served here: repositories
// and the async query executer over the EF Core DbContext that the host registers.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Linq;

namespace Volo.Abp.EntityFrameworkCore
{
    public static class AbpEfCoreServiceCollectionExtensions
    {
        // Registers the DbContext, also as the DbContext that the repositories and the unit of work use.
        public static IServiceCollection AddAbpDbContext<TDbContext>(this IServiceCollection services,
            Action<IServiceProvider, DbContextOptionsBuilder> optionsAction) where TDbContext : DbContext
        {
            services.AddDbContext<TDbContext>(optionsAction);
            services.AddScoped<DbContext>(sp => sp.GetRequiredService<TDbContext>());
            services.AddTransient(typeof(IRepository<,>), typeof(EfCoreRepository<,>));
            return services;
        }
    }

    public class EfCoreRepository<TEntity, TKey> : IRepository<TEntity, TKey> where TEntity : Entity<TKey>
    {
        private readonly DbContext _dbContext;

        public EfCoreRepository(DbContext dbContext)
        {
            _dbContext = dbContext;
        }

        private DbSet<TEntity> DbSet => _dbContext.Set<TEntity>();

        public Task<IQueryable<TEntity>> GetQueryableAsync()
        {
            return Task.FromResult<IQueryable<TEntity>>(DbSet);
        }

        public Task<IQueryable<TEntity>> WithDetailsAsync(params Expression<Func<TEntity, object>>[] propertySelectors)
        {
            return Task.FromResult(propertySelectors.Aggregate((IQueryable<TEntity>)DbSet, (query, selector) => query.Include(selector)));
        }

        public Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>>? predicate = null)
        {
            return (predicate == null ? DbSet : DbSet.Where(predicate)).ToListAsync();
        }

        public async Task<TEntity> GetAsync(TKey id)
        {
            return await DbSet.FindAsync(id) ?? throw new EntityNotFoundException(typeof(TEntity), id!);
        }

        public Task<bool> AnyAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return DbSet.AnyAsync(predicate);
        }

        /// <summary>
        /// Saves at once, unlike ABP, whose InsertAsync leaves saving to the unit of work unless
        /// autoSave is set.
        /// </summary>
        public async Task<TEntity> InsertAsync(TEntity entity)
        {
            DbSet.Add(entity);
            await _dbContext.SaveChangesAsync();
            return entity;
        }

        // Entities are updated as loaded by this DbContext: saving writes what changed.
        public async Task<TEntity> UpdateAsync(TEntity entity)
        {
            await _dbContext.SaveChangesAsync();
            return entity;
        }

        /// <summary>
        /// An unknown id throws EntityNotFoundException here through GetAsync, unlike ABP, whose
        /// DeleteAsync by id returns without error when no entity is found.
        /// </summary>
        public async Task DeleteAsync(TKey id)
        {
            DbSet.Remove(await GetAsync(id));
            await _dbContext.SaveChangesAsync();
        }
    }

    public class EfCoreAsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
    {
        public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable)
        {
            return EntityFrameworkQueryableExtensions.ToListAsync(queryable);
        }

        public Task<int> CountAsync<T>(IQueryable<T> queryable)
        {
            return EntityFrameworkQueryableExtensions.CountAsync(queryable);
        }
    }
}
