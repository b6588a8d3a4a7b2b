/*
 * Config service over FrameContext that keeps BaseService's generic operations and limits updates
 * to the key, value and enable columns.
 */
using AutoMapper;
using Common.EntityFramework;
using Common.Frame.Contexts;
using Common.Frame.Dtos.Frame;
using Common.Frame.Entities.Frame;
using Common.Service.Service;

namespace Common.Frame.Services.Frame;

public class ConfigService : BaseService<FrameContext, ConfigEntity, ConfigDto>, IConfigService
{
    public ConfigService(IUnitOfWork<FrameContext> unitOfWork, IRepository<FrameContext, ConfigEntity> repository, IMapper mapper) : base(unitOfWork, repository, mapper)
    {
    }

    /// <summary> 更新数据 </summary>
    public override async Task<int> UpdateAsync(ConfigDto configDto)
    {
        // No other ConfigDto fields are among the properties passed to the base update.
        var result = await UpdateAsync(configDto, e => e.Key, e => e.Value, e => e.IsEnable);
        return result;
    }
}
