/*
 * Provides a generic create, read, update and delete service over an Entity Framework repository,
 * converting between the entity type and its DTO type with AutoMapper. Reads start from Set(),
 * which projects the repository's entities into Dto without change tracking. Each query method
 * then adds a Dto predicate or a paging step to that projection. Writes go the other way: DTOs are
 * mapped to new Entity instances, and Dto-side predicates or field selectors are rewritten as
 * Entity-side expressions before the repository gets them. Enable and Disable set the Is_Enable
 * flag through the repository's expression-based update, and Submit picks Add or Update from the
 * key it is given. All methods after the constructor are virtual, so a subclass can replace Set()
 * or any single operation, and the methods that delegate to it follow.
 */
using AutoMapper;
using AutoMapper.Extensions.ExpressionMapping;
using AutoMapper.QueryableExtensions;
using Common.EntityFramework;
using Common.Service.Contexts;
using Common.Service.Dtos;
using Common.Service.Entities;
using Common.Service.Pager;
using Common.Service.Pager.Models;
using Common.Utility.Extension;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Common.Service.Service
{
    /// <summary>
    /// 服务基类
    /// </summary>
    /// <typeparam name="Entity"></typeparam>
    /// <typeparam name="Dto"></typeparam>
    public class BaseService<Context, Entity, Dto> : IBaseService<Context, Entity, Dto>
        where Context : BaseContext
        where Entity : AuditEntity
        where Dto : AuditDto
    {
        /// <summary>
        /// 工作单元
        /// </summary>
        public IUnitOfWork<Context> UnitOfWork { get; }

        /// <summary>
        /// 仓储
        /// </summary>
        public IRepository<Context, Entity> Repository { get; }

        /// <summary>
        /// 映射
        /// </summary>
        public IMapper Mapper { get; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="unitOfWork"></param>
        /// <param name="repository"></param>
        /// <param name="mapper"></param>
        public BaseService(IUnitOfWork<Context> unitOfWork, IRepository<Context, Entity> repository, IMapper mapper)
        {
            // The three collaborators are kept exactly as given. Reads need Repository and Mapper,
            // and every write maps with Mapper before calling Repository.
            UnitOfWork = unitOfWork;
            Repository = repository;
            Mapper = mapper;
        }

        /// <summary>
        /// 转换查询
        /// </summary>
        /// <returns></returns>
        public virtual IQueryable<Dto> Set()
        {
            // This is the single starting point for every read method in this class, so overriding
            // it (for example, to add a filter) changes paging, lists, lookups and Any together.
            // AsNoTracking keeps the results out of the change tracker. ProjectTo turns the
            // configured Entity-to-Dto map into the query's select, so only the columns the Dto
            // needs are fetched, and predicates written against Dto can still be translated to
            // SQL.
            return Repository.Set().AsNoTracking().ProjectTo<Dto>(Mapper.ConfigurationProvider);
        }


        #region 增删改查---------------------------------

        #region 分页----------------------------

        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public virtual IPage<Dto> ToPage(Page page)
        {
            // The whole projected query goes to the paging extension, which returns an IPage
            // wrapper rather than a bare list. This means the extension controls any ordering,
            // skipping and counting driven by page.
            var queryData = Set().ToPage(page);
            return queryData;
        }

        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public virtual async Task<IPage<Dto>> ToPageAsync(Page page)
        {
            // This is the same as ToPage, but the paging extension's own async path runs the
            // query.
            var queryData = await Set().ToPageAsync(page);
            return queryData;
        }

        /// <summary>
        /// 获取一页数据
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public virtual List<Dto> GetPage(Page page)
        {
            // Unlike ToPage, this takes the query the paging extension returns and materializes it
            // into a plain List, so the caller gets no IPage wrapper around the rows.
            var queryData = Set().GetPage(page).ToList();
            return queryData;
        }

        /// <summary>
        /// 获取一页数据
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public virtual async Task<List<Dto>> GetPageAsync(Page page)
        {
            // GetPage only composes the query here, and ToListAsync is what runs it against the
            // database.
            var queryData = await Set().GetPage(page).ToListAsync();
            return queryData;
        }
        #endregion

        #region 获取列表--------------------------------------
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="whereExpressionDto"></param>
        /// <returns></returns>
        public virtual List<Dto> ToList(Expression<Func<Dto, bool>> whereExpressionDto)
        {
            // The Dto predicate is composed on the projection and not on the entities. It can
            // therefore use only Dto members that the projection maps to translatable expressions.
            // A member that has no database counterpart makes the query fail when ToList runs it.
            var queryData = Set().Where(whereExpressionDto).ToList();
            return queryData;
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="whereExpressionDto"></param>
        /// <returns></returns>
        public virtual async Task<List<Dto>> ToListAsync(Expression<Func<Dto, bool>> whereExpressionDto)
        {
            // This follows the same rule as ToList about which Dto members the predicate may use.
            // Here the query runs asynchronously.
            var queryData = await Set().Where(whereExpressionDto).ToListAsync();
            return queryData;
        }
        #endregion

        #region 根据条件取实体---------------------------------------------
        /// <summary>
        /// 根据条件取实体
        /// </summary>
        /// <param name="whereExpressionDto"></param>
        /// <returns></returns>
        public virtual Dto FirstOrDefault(Expression<Func<Dto, bool>> whereExpressionDto)
        {
            // The method returns the first projected row that matches, or null when none does,
            // because Dto is a reference type. Without an ordering in Set(), which match counts as
            // first is up to the database.
            var queryData = Set().Where(whereExpressionDto).FirstOrDefault();
            return queryData;
        }

        /// <summary>
        /// 根据条件取实体
        /// </summary>
        /// <param name="whereExpressionDto"></param>
        /// <returns></returns>
        public virtual async Task<Dto> FirstOrDefaultAsync(Expression<Func<Dto, bool>> whereExpressionDto)
        {
            // This is the async form of the predicate lookup. It also yields null when nothing
            // matches.
            var queryData = await Set().Where(whereExpressionDto).FirstOrDefaultAsync();
            return queryData;
        }

        /// <summary>
        /// 根据Id取实体
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public virtual Dto FirstOrDefault(string keyValue)
        {
            // The lookup goes through the virtual predicate overload, so a subclass that overrides
            // FirstOrDefault(predicate) also changes lookups by Id. A key that is not found gives
            // null rather than an exception.
            var queryData = FirstOrDefault(e => e.Id == keyValue);
            return queryData;
        }

        /// <summary>
        /// 根据Id取实体
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public virtual async Task<Dto> FirstOrDefaultAsync(string keyValue)
        {
            // As in the sync version, this reuses the virtual predicate overload, and a missing
            // key yields null.
            var queryData = await FirstOrDefaultAsync(e => e.Id == keyValue);
            return queryData;
        }
        #endregion

        #region 条件对象是否存在------------------------------------
        /// <summary>
        /// 条件对象是否存在
        /// </summary>
        /// <param name="whereExpressionDto"></param>
        /// <returns></returns>
        public virtual bool Any(Expression<Func<Dto, bool>> whereExpressionDto)
        {
            // Where followed by Any becomes an existence query over the projection, so no Dto rows
            // are materialized just to answer true or false.
            var result = Set().Where(whereExpressionDto).Any();
            return result;
        }

        /// <summary>
        /// 条件对象是否存在
        /// </summary>
        /// <param name="whereExpressionDto"></param>
        /// <returns></returns>
        public virtual async Task<bool> AnyAsync(Expression<Func<Dto, bool>> whereExpressionDto)
        {
            // This is the async existence check, with the same Dto-member rule for the predicate
            // as ToList.
            var result = await Set().Where(whereExpressionDto).AnyAsync();
            return result;
        }
        #endregion

        #region 增加--------------------------------
        /// <summary>
        /// 增加对象
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual int Add(Dto dto)
        {
            // Map<Entity> builds a new Entity from the DTO. The repository therefore gets a fresh
            // instance, not one loaded from the context. The int returned is whatever the
            // repository reports.
            Entity entity = Mapper.Map<Entity>(dto);
            int result = Repository.Add(entity);
            return result;
        }

        /// <summary>
        /// 增加对象
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual Task<int> AddAsync(Dto dto)
        {
            Entity entity = Mapper.Map<Entity>(dto);
            // The method is not async and returns the repository's task as it is. An exception
            // from mapping is thrown to the caller straight away instead of being carried inside
            // the returned task. The same holds for every non-async Task method below.
            Task<int> result = Repository.AddAsync(entity);
            return result;
        }

        /// <summary>
        /// 增加对象集合
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        public virtual int Add(IEnumerable<Dto> dtos)
        {
            // The whole sequence is mapped into a new Entity sequence in one call and passed to
            // the repository as a batch.
            IEnumerable<Entity> entitys = Mapper.Map<IEnumerable<Entity>>(dtos);
            int result = Repository.Add(entitys);
            return result;
        }

        /// <summary>
        /// 增加对象集合
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        public virtual Task<int> AddAsync(IEnumerable<Dto> dtos)
        {
            IEnumerable<Entity> entitys = Mapper.Map<IEnumerable<Entity>>(dtos);
            Task<int> result = Repository.AddAsync(entitys);
            return result;
        }
        #endregion

        #region 修改---------------------------------
        /// <summary>
        /// 修改对象
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual int Update(Dto dto)
        {
            // The mapped Entity is new, so any Entity member that the Dto map does not fill keeps
            // its default value in what the repository receives. When only some columns should
            // change, use the field-selector overload.
            var entity = Mapper.Map<Entity>(dto);
            int result = Repository.Update(entity);
            return result;
        }

        /// <summary>
        /// 修改对象
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual Task<int> UpdateAsync(Dto dto)
        {
            var entity = Mapper.Map<Entity>(dto);
            // This is the async counterpart of Update(dto). Mapping happens synchronously before
            // the task is returned.
            Task<int> result = Repository.UpdateAsync(entity);
            return result;
        }

        /// <summary>
        /// 修改对象集合
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        public virtual int Update(IEnumerable<Dto> dtos)
        {
            // Each DTO in the batch is mapped to a new Entity, with the same default-value
            // consequence as the single-item Update.
            IEnumerable<Entity> entitys = Mapper.Map<IEnumerable<Entity>>(dtos);
            int result = Repository.Update(entitys);
            return result;
        }

        /// <summary>
        /// 修改对象集合
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        public virtual Task<int> UpdateAsync(IEnumerable<Dto> dtos)
        {
            IEnumerable<Entity> entitys = Mapper.Map<IEnumerable<Entity>>(dtos);
            Task<int> result = Repository.UpdateAsync(entitys);
            return result;
        }

        /// <summary>
        /// 修改指定字段
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="whereExpressionDtos"></param>
        /// <returns></returns>
        public virtual int Update(Dto dto, params Expression<Func<Dto, object>>[] whereExpressionDtos)
        {
            var entity = Mapper.Map<Entity>(dto);
            // Each expression selects a Dto member, and MapExpression rewrites it into the
            // matching Entity member. Every selected member therefore needs a configured mapping
            // to an Entity member. If no selectors are passed, an empty array goes to the
            // repository, and the repository decides what that means.
            var whereExpressionEntitys = whereExpressionDtos.Select(e => Mapper.MapExpression<Expression<Func<Entity, object>>>(e)).ToArray();
            int result = Repository.Update(entity, whereExpressionEntitys);
            return result;
        }

        /// <summary>
        /// 修改指定字段
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="whereExpressionDtos"></param>
        /// <returns></returns>
        public virtual Task<int> UpdateAsync(Dto dto, params Expression<Func<Dto, object>>[] whereExpressionDtos)
        {
            var entity = Mapper.Map<Entity>(dto);
            // The selector rewriting is the same as in the sync overload. It runs before the
            // repository's task is created, so a selector that cannot be mapped fails at call
            // time.
            var whereExpressionEntitys = whereExpressionDtos.Select(e => Mapper.MapExpression<Expression<Func<Entity, object>>>(e)).ToArray();
            Task<int> result = Repository.UpdateAsync(entity, whereExpressionEntitys);
            return result;
        }


        /// <summary>
        /// 修改指定字段
        /// </summary>
        /// <param name="dtos"></param>
        /// <param name="whereExpressionDtos"></param>
        /// <returns></returns>
        public virtual int Update(IEnumerable<Dto> dtos, params Expression<Func<Dto, object>>[] whereExpressionDtos)
        {
            // One set of rewritten selectors is shared by every entity in the batch, so all of the
            // DTOs are updated on the same members.
            var entitys = Mapper.Map<IEnumerable<Entity>>(dtos);
            var whereExpressionEntitys = whereExpressionDtos.Select(e => Mapper.MapExpression<Expression<Func<Entity, object>>>(e)).ToArray();
            int result = Repository.Update(entitys, whereExpressionEntitys);
            return result;
        }

        /// <summary>
        /// 修改指定字段
        /// </summary>
        /// <param name="dtos"></param>
        /// <param name="whereExpressionDtos"></param>
        /// <returns></returns>
        public virtual Task<int> UpdateAsync(IEnumerable<Dto> dtos, params Expression<Func<Dto, object>>[] whereExpressionDtos)
        {
            var entitys = Mapper.Map<IEnumerable<Entity>>(dtos);

            // As in the sync batch overload, the selectors are translated once and apply to every
            // mapped entity.
            var whereExpressionEntitys = whereExpressionDtos.Select(e => Mapper.MapExpression<Expression<Func<Entity, object>>>(e)).ToArray();
            Task<int> result = Repository.UpdateAsync(entitys, whereExpressionEntitys);
            return result;
        }
        #endregion

        #region 删除-------------------------------------
        /// <summary>
        /// 根据主键删除
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public virtual int Remove(string keyValue)
        {
            // The predicate is built on Entity directly instead of going through the Dto map,
            // because Id is a member of the AuditEntity base that Entity is constrained to. A key
            // that matches nothing leaves the outcome to the repository.
            Expression<Func<Entity, bool>> predicate = e => e.Id == keyValue;
            int result = Repository.Remove(predicate);
            return result;
        }

        /// <summary>
        /// 根据主键删除
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public virtual Task<int> RemoveAsync(string keyValue)
        {
            // This is the async delete by key, using the same direct Entity predicate.
            Expression<Func<Entity, bool>> predicate = e => e.Id == keyValue;
            Task<int> result = Repository.RemoveAsync(predicate);
            return result;
        }

        /// <summary>
        /// 根据主键删除
        /// </summary>
        /// <param name="keyValues"></param>
        /// <returns></returns>
        public virtual int Remove(List<string> keyValues)
        {
            // The expression captures the list itself, not a copy of it, and Entity Framework
            // turns Contains into an IN test. An empty list matches no rows. The list should stay
            // unchanged until the repository has used the predicate.
            Expression<Func<Entity, bool>> predicate = e => keyValues.Contains(e.Id);
            int result = Repository.Remove(predicate);
            return result;
        }

        /// <summary>
        /// 根据主键删除
        /// </summary>
        /// <param name="keyValues"></param>
        /// <returns></returns>
        public virtual Task<int> RemoveAsync(List<string> keyValues)
        {
            // The list is captured by reference here too, so do not change it before the returned
            // task completes.
            Expression<Func<Entity, bool>> predicate = e => keyValues.Contains(e.Id);
            Task<int> result = Repository.RemoveAsync(predicate);
            return result;
        }

        /// <summary>
        /// 根据对象删除
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual int Remove(Dto dto)
        {
            // Deletion by object maps the DTO to a new Entity and hands that instance to the
            // repository. Which of its members identify the row is decided by the repository.
            Entity entity = Mapper.Map<Entity>(dto);
            int result = Repository.Remove(entity);
            return result;
        }

        /// <summary>
        /// 根据对象删除
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual Task<int> RemoveAsync(Dto dto)
        {
            // This is the async form of deletion by object. Mapping errors surface synchronously.
            Entity entity = Mapper.Map<Entity>(dto);
            Task<int> result = Repository.RemoveAsync(entity);
            return result;
        }

        /// <summary>
        /// 根据对象删除
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        public virtual int Remove(IEnumerable<Dto> dtos)
        {
            // The DTO batch is mapped as a whole and given to the repository's batch remove.
            IEnumerable<Entity> entitys = Mapper.Map<IEnumerable<Entity>>(dtos);
            int result = Repository.Remove(entitys);
            return result;
        }

        /// <summary>
        /// 根据对象删除
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        public virtual Task<int> RemoveAsync(IEnumerable<Dto> dtos)
        {
            // This is the async batch removal, which returns the repository's task directly.
            IEnumerable<Entity> entitys = Mapper.Map<IEnumerable<Entity>>(dtos);
            Task<int> result = Repository.RemoveAsync(entitys);
            return result;
        }

        /// <summary>
        /// 根据条件删除
        /// </summary>
        /// <param name="whereExpressionDto"></param>
        /// <returns></returns>
        public virtual int Remove(Expression<Func<Dto, bool>> whereExpressionDto)
        {
            // MapExpression rewrites the Dto predicate as an Entity predicate, so the condition
            // runs against the stored entities and not against the projection. Any Dto member it
            // uses needs a configured mapping to an Entity member.
            Expression<Func<Entity, bool>> whereExpressionEntity = Mapper.MapExpression<Expression<Func<Entity, bool>>>(whereExpressionDto);
            int result = Repository.Remove(whereExpressionEntity);
            return result;
        }

        /// <summary>
        /// 根据条件删除
        /// </summary>
        /// <param name="whereExpressionDto"></param>
        /// <returns></returns>
        public virtual Task<int> RemoveAsync(Expression<Func<Dto, bool>> whereExpressionDto)
        {
            // This is the async delete by condition, using the same rewritten predicate.
            Expression<Func<Entity, bool>> whereExpressionEntity = Mapper.MapExpression<Expression<Func<Entity, bool>>>(whereExpressionDto);
            Task<int> result = Repository.RemoveAsync(whereExpressionEntity);
            return result;
        }
        #endregion

        #region 启用---------------------------------
        /// <summary>
        /// 根据主键启用
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public virtual int Enable(string keyValue)
        {
            // Enabling is an expression-based update that sets Is_Enable to true on every entity
            // matching the key predicate. No Dto is mapped and no other member is touched.
            Expression<Func<Entity, bool>> whereExpressionEntity = e => e.Id == keyValue;
            int result = Repository.Update(whereExpressionEntity, e => e.Is_Enable, true);
            return result;
        }

        /// <summary>
        /// 根据主键启用
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public virtual Task<int> EnableAsync(string keyValue)
        {
            // This is the async form of enabling by key, and it returns the repository's task.
            Expression<Func<Entity, bool>> whereExpressionEntity = e => e.Id == keyValue;
            Task<int> result = Repository.UpdateAsync(whereExpressionEntity, e => e.Is_Enable, true);
            return result;
        }

        /// <summary>
        /// 根据主键启用
        /// </summary>
        /// <param name="keyValues"></param>
        /// <returns></returns>
        public virtual int Enable(List<string> keyValues)
        {
            // The key list is captured by the expression and matched with Contains, so an empty
            // list enables nothing.
            Expression<Func<Entity, bool>> whereExpressionEntity = e => keyValues.Contains(e.Id);
            int result = Repository.Update(whereExpressionEntity, e => e.Is_Enable, true);
            return result;
        }

        /// <summary>
        /// 根据主键启用
        /// </summary>
        ///  <param name="keyValues"></param>
        /// <returns></returns>
        public virtual Task<int> EnableAsync(List<string> keyValues)
        {
            // This is async enabling by a key list. The list is captured by reference, just as in
            // RemoveAsync.
            Expression<Func<Entity, bool>> whereExpressionEntity = e => keyValues.Contains(e.Id);
            Task<int> result = Repository.UpdateAsync(whereExpressionEntity, e => e.Is_Enable, true);
            return result;
        }

        /// <summary>
        /// 根据条件启用
        /// </summary>
        /// <param name="whereExpressionDto"></param>
        /// <returns></returns>
        public virtual int Enable(Expression<Func<Dto, bool>> whereExpressionDto)
        {
            // The Dto condition is translated into Entity terms first, and then Is_Enable is set
            // to true on all rows that match it.
            Expression<Func<Entity, bool>> whereExpressionEntity = Mapper.MapExpression<Expression<Func<Entity, bool>>>(whereExpressionDto);
            int result = Repository.Update(whereExpressionEntity, e => e.Is_Enable, true);
            return result;
        }

        /// <summary>
        /// 根据条件启用
        /// </summary>
        /// <param name="whereExpressionDto"></param>
        /// <returns></returns>
        public virtual Task<int> EnableAsync(Expression<Func<Dto, bool>> whereExpressionDto)
        {
            // This is async enabling by condition. Predicate translation happens before the task
            // is returned.
            Expression<Func<Entity, bool>> whereExpressionEntity = Mapper.MapExpression<Expression<Func<Entity, bool>>>(whereExpressionDto);
            Task<int> result = Repository.UpdateAsync(whereExpressionEntity, e => e.Is_Enable, true);
            return result;
        }
        #endregion

        #region 禁用-------------------------------
        /// <summary>
        /// 根据主键禁用
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public virtual int Disable(string keyValue)
        {
            // This mirrors Enable(keyValue) but writes false to Is_Enable, so the two methods
            // differ only in that value.
            Expression<Func<Entity, bool>> whereExpressionEntity = e => e.Id == keyValue;
            int result = Repository.Update(whereExpressionEntity, e => e.Is_Enable, false);
            return result;
        }

        /// <summary>
        /// 根据主键禁用
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public virtual Task<int> DisableAsync(string keyValue)
        {
            // This is async disabling by key, which writes false through the repository's update.
            Expression<Func<Entity, bool>> whereExpressionEntity = e => e.Id == keyValue;
            Task<int> result = Repository.UpdateAsync(whereExpressionEntity, e => e.Is_Enable, false);
            return result;
        }

        /// <summary>
        /// 根据主键禁用
        /// </summary>
        /// <param name="keyValues"></param>
        /// <returns></returns>
        public virtual int Disable(List<string> keyValues)
        {
            // The list is captured and matched with Contains. An empty list disables nothing.
            Expression<Func<Entity, bool>> whereExpressionEntity = e => keyValues.Contains(e.Id);
            int result = Repository.Update(whereExpressionEntity, e => e.Is_Enable, false);
            return result;
        }

        /// <summary>
        /// 根据主键禁用
        /// </summary>
        ///  <param name="keyValues"></param>
        /// <returns></returns>
        public virtual Task<int> DisableAsync(List<string> keyValues)
        {
            // This is async disabling by a key list, with the same by-reference capture of the
            // list.
            Expression<Func<Entity, bool>> whereExpressionEntity = e => keyValues.Contains(e.Id);
            Task<int> result = Repository.UpdateAsync(whereExpressionEntity, e => e.Is_Enable, false);
            return result;
        }

        /// <summary>
        /// 根据条件禁用
        /// </summary>
        /// <param name="whereExpressionDto"></param>
        /// <returns></returns>
        public virtual int Disable(Expression<Func<Dto, bool>> whereExpressionDto)
        {
            // The Dto condition is mapped to an Entity condition, and Is_Enable is set to false on
            // every row that matches.
            Expression<Func<Entity, bool>> whereExpressionEntity = Mapper.MapExpression<Expression<Func<Entity, bool>>>(whereExpressionDto);
            int result = Repository.Update(whereExpressionEntity, e => e.Is_Enable, false);
            return result;
        }

        /// <summary>
        /// 根据条件禁用
        /// </summary>
        /// <param name="whereExpressionDto"></param>
        /// <returns></returns>
        public virtual Task<int> DisableAsync(Expression<Func<Dto, bool>> whereExpressionDto)
        {
            // This is async disabling by condition, with the mapping done synchronously first.
            Expression<Func<Entity, bool>> whereExpressionEntity = Mapper.MapExpression<Expression<Func<Entity, bool>>>(whereExpressionDto);
            Task<int> result = Repository.UpdateAsync(whereExpressionEntity, e => e.Is_Enable, false);
            return result;
        }
        #endregion

        #region 提交--------------------------------------------
        /// <summary>
        /// 保存表单(新增+修改)
        /// </summary>
        /// <param name="keyValue"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual int Submit(string keyValue, Dto dto)
        {
            // The key alone decides between insert and update. An empty key means a new record,
            // and the Id already on the dto is then neither cleared nor checked. IsEmpty comes
            // from the utility extensions, so its exact rule for null or whitespace is set there.
            if (keyValue.IsEmpty())
            {
                return Add(dto);
            }
            else
            {
                // The caller's dto is changed in place. The given key overrides whatever Id it
                // carried, so Submit("42", dto with Id "7") updates record "42". The call goes to
                // the virtual Update, so any override applies.
                dto.Id = keyValue;
                return Update(dto);
            }
        }

        /// <summary>
        /// 保存表单(新增+修改)
        /// </summary>
        /// <param name="keyValue"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual Task<int> SubmitAsync(string keyValue, Dto dto)
        {
            // This makes the same insert-or-update choice as Submit, but it returns the chosen
            // method's task without awaiting it.
            if (keyValue.IsEmpty())
            {
                return AddAsync(dto);
            }
            else
            {
                // As in Submit, the key is written into the caller's dto before UpdateAsync maps
                // it, so the mapped Entity carries this key.
                dto.Id = keyValue;
                return UpdateAsync(dto);
            }
        }
        #endregion
        #endregion

    }
}
