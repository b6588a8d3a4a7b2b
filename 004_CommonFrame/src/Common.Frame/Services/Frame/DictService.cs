/*
 * Serves dictionaries as DTOs over the frame context, reusing the inherited queries and narrowing
 * updates.
 */
using System.Threading.Tasks;
using AutoMapper;
using Common.EntityFramework;
using Common.Frame.Contexts;
using Common.Frame.Dtos.Frame;
using Common.Frame.Entities.Frame;
using Common.Service.Service;

namespace Common.Frame.Services.Frame;

public class DictService : BaseService<FrameContext, DictEntity, DictDto>, IDictService
{
    public DictService(IUnitOfWork<FrameContext> unitOfWork, IRepository<FrameContext, DictEntity> repository, IMapper mapper) : base(unitOfWork, repository, mapper)
    {
    }

    public override async Task<int> UpdateAsync(DictDto dictDto)
    {
        // Passes only Name, Code and IsEnable as the properties to update.
        var result = await UpdateAsync(dictDto, e => e.Name, e => e.Code,e=>e.IsEnable);
        return result;
    }
}
