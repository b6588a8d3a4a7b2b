/*
 * Service contract for dictionary items: the base CRUD service plus a paged query scoped to one
 * dictionary Id before the usual page settings.
 */
using System.Threading.Tasks;
using Common.Frame.Contexts;
using Common.Frame.Dtos.Frame;
using Common.Frame.Entities.Frame;
using Common.Service.Pager;
using Common.Service.Pager.Models;
using Common.Service.Service;

namespace Common.Frame.Services.Frame;

public interface IDictItemService : IBaseService<FrameContext, DictItemEntity, DictItemDto>
{
    /// <summary> 根据字典Id获取字典项分页 </summary>
    Task<IPage<DictItemDto>> ToPageAsync(string dictId, Page page);
}
