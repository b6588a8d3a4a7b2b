using AutoMapper;
using Common.EntityFramework;
using Common.Service.Contexts;
using Common.Service.Dtos;
using Common.Service.Entities;
using Common.Service.Pager;
using Common.Service.Pager.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Common.Service.Service
{
    /// <summary>
    /// 服务基类接口
    /// </summary>
    /// <typeparam name="Context"></typeparam>
    /// <typeparam name="Entity"></typeparam>
    /// <typeparam name="Dto"></typeparam>
    public interface IBaseService<Context, Entity, Dto>
        where Context : BaseContext
        where Entity : AuditEntity
        where Dto : AuditDto
    {
        /// <summary>
        /// 工作单元
        /// </summary>
        IUnitOfWork<Context> UnitOfWork { get; }

        /// <summary>
        /// 仓储
        /// </summary>
        IRepository<Context, Entity> Repository { get; }

        /// <summary>
        /// 映射
        /// </summary>
        IMapper Mapper { get; }

        /// <summary>
        /// 转换查询
        /// </summary>
        IQueryable<Dto> Set();

        /// <summary>
        /// 获取所有数据
        /// </summary>
        IPage<Dto> ToPage(Page page);

        /// <summary>
        /// 获取所有数据
        /// </summary>
        Task<IPage<Dto>> ToPageAsync(Page page);

        /// <summary>
        /// 获取一页数据
        /// </summary>
        List<Dto> GetPage(Page page);

        /// <summary>
        /// 获取一页数据
        /// </summary>
        Task<List<Dto>> GetPageAsync(Page page);

        /// <summary>
        /// 获取列表
        /// </summary>
        List<Dto> ToList(Expression<Func<Dto, bool>> whereExpressionDto);

        /// <summary>
        /// 获取列表
        /// </summary>
        Task<List<Dto>> ToListAsync(Expression<Func<Dto, bool>> whereExpressionDto);

        /// <summary>
        /// 根据条件取实体
        /// </summary>
        Dto FirstOrDefault(Expression<Func<Dto, bool>> whereExpressionDto);

        /// <summary>
        /// 根据条件取实体
        /// </summary>
        Task<Dto> FirstOrDefaultAsync(Expression<Func<Dto, bool>> whereExpressionDto);

        /// <summary>
        /// 根据Id取实体
        /// </summary>
        Dto FirstOrDefault(string keyValue);

        /// <summary>
        /// 根据Id取实体
        /// </summary>
        Task<Dto> FirstOrDefaultAsync(string keyValue);

        /// <summary>
        /// 条件对象是否存在
        /// </summary>
        bool Any(Expression<Func<Dto, bool>> whereExpressionDto);

        /// <summary>
        /// 条件对象是否存在
        /// </summary>
        Task<bool> AnyAsync(Expression<Func<Dto, bool>> whereExpressionDto);

        /// <summary>
        /// 增加对象
        /// </summary>
        int Add(Dto dto);

        /// <summary>
        /// 增加对象
        /// </summary>
        Task<int> AddAsync(Dto dto);

        /// <summary>
        /// 增加对象集合
        /// </summary>
        int Add(IEnumerable<Dto> dtos);

        /// <summary>
        /// 增加对象集合
        /// </summary>
        Task<int> AddAsync(IEnumerable<Dto> dtos);

        /// <summary>
        /// 修改对象
        /// </summary>
        int Update(Dto dto);

        /// <summary>
        /// 修改对象
        /// </summary>
        Task<int> UpdateAsync(Dto dto);

        /// <summary>
        /// 修改对象集合
        /// </summary>
        int Update(IEnumerable<Dto> dtos);

        /// <summary>
        /// 修改对象集合
        /// </summary>
        Task<int> UpdateAsync(IEnumerable<Dto> dtos);

        /// <summary>
        /// 修改指定字段
        /// </summary>
        int Update(Dto dto, params Expression<Func<Dto, object>>[] whereExpressionDtos);

        /// <summary>
        /// 修改指定字段
        /// </summary>
        Task<int> UpdateAsync(Dto dto, params Expression<Func<Dto, object>>[] whereExpressionDtos);

        /// <summary>
        /// 修改指定字段
        /// </summary>
        int Update(IEnumerable<Dto> dtos, params Expression<Func<Dto, object>>[] whereExpressionDtos);

        /// <summary>
        /// 修改指定字段
        /// </summary>
        Task<int> UpdateAsync(IEnumerable<Dto> dtos, params Expression<Func<Dto, object>>[] whereExpressionDtos);

        /// <summary>
        /// 根据主键删除
        /// </summary>
        int Remove(string keyValue);

        /// <summary>
        /// 根据主键删除
        /// </summary>
        Task<int> RemoveAsync(string keyValue);

        /// <summary>
        /// 根据主键删除
        /// </summary>
        int Remove(List<string> keyValues);

        /// <summary>
        /// 根据主键删除
        /// </summary>
        Task<int> RemoveAsync(List<string> keyValues);

        /// <summary>
        /// 根据对象删除
        /// </summary>
        int Remove(Dto dto);

        /// <summary>
        /// 根据对象删除
        /// </summary>
        Task<int> RemoveAsync(Dto dto);

        /// <summary>
        /// 根据对象删除
        /// </summary>
        int Remove(IEnumerable<Dto> dtos);

        /// <summary>
        /// 根据对象删除
        /// </summary>
        Task<int> RemoveAsync(IEnumerable<Dto> dtos);

        /// <summary>
        /// 根据条件删除
        /// </summary>
        int Remove(Expression<Func<Dto, bool>> whereExpressionDto);

        /// <summary>
        /// 根据条件删除
        /// </summary>
        Task<int> RemoveAsync(Expression<Func<Dto, bool>> whereExpressionDto);

        /// <summary>
        /// 根据主键启用
        /// </summary>
        int Enable(string keyValue);

        /// <summary>
        /// 根据主键启用
        /// </summary>
        Task<int> EnableAsync(string keyValue);

        /// <summary>
        /// 根据主键启用
        /// </summary>
        int Enable(List<string> keyValues);

        /// <summary>
        /// 根据主键启用
        /// </summary>
        Task<int> EnableAsync(List<string> keyValues);

        /// <summary>
        /// 根据条件启用
        /// </summary>
        int Enable(Expression<Func<Dto, bool>> whereExpressionDto);

        /// <summary>
        /// 根据条件启用
        /// </summary>
        Task<int> EnableAsync(Expression<Func<Dto, bool>> whereExpressionDto);

        /// <summary>
        /// 根据主键禁用
        /// </summary>
        int Disable(string keyValue);

        /// <summary>
        /// 根据主键禁用
        /// </summary>
        Task<int> DisableAsync(string keyValue);

        /// <summary>
        /// 根据主键禁用
        /// </summary>
        int Disable(List<string> keyValues);

        /// <summary>
        /// 根据主键禁用
        /// </summary>
        Task<int> DisableAsync(List<string> keyValues);

        /// <summary>
        /// 根据条件禁用
        /// </summary>
        int Disable(Expression<Func<Dto, bool>> whereExpressionDto);

        /// <summary>
        /// 根据条件禁用
        /// </summary>
        Task<int> DisableAsync(Expression<Func<Dto, bool>> whereExpressionDto);

        /// <summary>
        /// 保存表单(新增+修改)
        /// </summary>
        int Submit(string keyValue, Dto dto);

        /// <summary>
        /// 保存表单(新增+修改)
        /// </summary>
        Task<int> SubmitAsync(string keyValue, Dto dto);
    }
}
