/*
 * Service contract for config records, adding nothing to the base CRUD service.
 */
using Common.Frame.Contexts;
using Common.Frame.Dtos.Frame;
using Common.Frame.Entities.Frame;
using Common.Service.Service;

namespace Common.Frame.Services.Frame;

public interface IConfigService : IBaseService<FrameContext, ConfigEntity, ConfigDto>
{
}
