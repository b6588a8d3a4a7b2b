/*
 * Serves dictionary items as DTOs over the frame context. Its paged lookup takes a dictionary id,
 * and its list and single-item queries take a caller predicate. Each query loads the items with
 * their parent Dict, projects them to DictItemDto through the AutoMapper configuration, and then
 * filters on the DTO. Lists come back sorted by SortNumber. Updates hand a fixed set of fields to
 * the inherited update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Common.EntityFramework;
using Microsoft.EntityFrameworkCore;
using Common.Frame.Contexts;
using Common.Frame.Dtos.Frame;
using Common.Frame.Entities.Frame;
using Common.Service.Pager;
using Common.Service.Pager.Models;
using Common.Service.Service;

namespace Common.Frame.Services.Frame;

public class DictItemService : BaseService<FrameContext, DictItemEntity, DictItemDto>, IDictItemService
{
    public DictItemService(IUnitOfWork<FrameContext> unitOfWork, IRepository<FrameContext, DictItemEntity> repository, IMapper mapper) : base(unitOfWork, repository, mapper)
    {
    }

    public async Task<IPage<DictItemDto>> ToPageAsync(string dictId,Page page)
    {
        // The filter on DictId is applied after projection, so it is written against the DTO and
        // AutoMapper maps it back to the entity columns.
        var model = await Repository.Set().Include(e=>e.Dict).ProjectTo<DictItemDto>(Mapper.ConfigurationProvider).Where(e=>e.DictId==dictId).ToPageAsync(page);
        return  model;
    }

    /// <summary>
    /// The predicate is over DictItemDto, not the entity, so it can only use members that the
    /// mapping projects.
    /// </summary>
    public override List<DictItemDto> ToList(System.Linq.Expressions.Expression<Func<DictItemDto, bool>> whereExpressionDto)
    {
        var list = Repository.Set().Include(e => e.Dict).ProjectTo<DictItemDto>(Mapper.ConfigurationProvider).Where(whereExpressionDto).OrderBy(e => e.SortNumber).ToList();
        return list;
    }

    public override Task<List<DictItemDto>> ToListAsync(System.Linq.Expressions.Expression<Func<DictItemDto, bool>> whereExpressionDto)
    {
        var list = Repository.Set().Include(e => e.Dict).ProjectTo<DictItemDto>(Mapper.ConfigurationProvider).Where(whereExpressionDto).OrderBy(e => e.SortNumber).ToListAsync();
        return list;
    }

    public override DictItemDto FirstOrDefault(System.Linq.Expressions.Expression<Func<DictItemDto, bool>> whereExpressionDto)
    {
        // No ordering is applied, so when several items match, the query does not fix which one is
        // returned; with no match the result is null.
        var dto = Repository.Set().Include(e => e.Dict)
            .ProjectTo<DictItemDto>(Mapper.ConfigurationProvider)
            .Where(whereExpressionDto).FirstOrDefault();
        return dto;
    }

    public override Task<DictItemDto> FirstOrDefaultAsync(System.Linq.Expressions.Expression<Func<DictItemDto, bool>> whereExpressionDto)
    {
        var dto =  Repository.Set().Include(e => e.Dict)
            .ProjectTo<DictItemDto>(Mapper.ConfigurationProvider)
            .Where(whereExpressionDto).FirstOrDefaultAsync();
        return dto;
    }

    #region 增删改
    public override async Task<int> UpdateAsync(DictItemDto dictItemDto)
    {
        // Only DictId, Code, Name, Value, Param and IsEnable are named for update.
        var result = await UpdateAsync(dictItemDto, e => e.DictId,e=>e.Code,e=>e.Name,e=>e.Value,e=>e.Param,e=>e.IsEnable);
        return result;
    }

    #endregion
}
