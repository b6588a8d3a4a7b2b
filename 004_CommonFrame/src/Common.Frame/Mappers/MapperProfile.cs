/*
 * Registers AutoMapper mappings between the account and frame entities and their DTOs; most pairs
 * map both ways, while three are split into two one-way maps so the entity-to-DTO direction can
 * add a field read from a related entity.
 */
using AutoMapper;
using Common.Frame.Dtos.Account;
using Common.Frame.Dtos.Frame;
using Common.Frame.Entities.Account;
using Common.Frame.Entities.Frame;

namespace Common.Frame.Mappers
{
    /// <summary> MapperProfile </summary>
    public class MapperProfile : Profile
    {
        /// <summary> MapperProfile构造函数 </summary>
        public MapperProfile()
        {
            // Dropping underscores when matching names lets a source member such as Parent_Id map
            // to a destination member named ParentId.
            ReplaceMemberName("_", "");

            // ---------- Account ---------- \\
            CreateMap<UserEntity, UserDto>().ReverseMap();
            CreateMap<RoleEntity, RoleDto>().ReverseMap();
            // ParentCode is read from the Parent navigation; for a root permission with no parent,
            // AutoMapper's null handling in the expression leaves it null.
            CreateMap<PermissionEntity, PermissionDto>()
                .ForMember(dest => dest.ParentCode, opt => opt.MapFrom(src => src.Parent.Code));
            CreateMap<PermissionDto, PermissionEntity>();
            CreateMap<UserRoleEntity, UserRoleDto>().ReverseMap();
            CreateMap<RolePermissionEntity, RolePermissionDto>().ReverseMap();
            CreateMap<UserLogEntity, UserLogDto>()
                .ForMember(dest => dest.Username, opt => opt.MapFrom(src => src.User.Username));
            CreateMap<UserLogDto, UserLogEntity>();

            // ---------- Frame ---------- \\
            CreateMap<AuditLogEntity, AuditLogDto>().ReverseMap();
            CreateMap<ConfigEntity, ConfigDto>().ReverseMap();
            CreateMap<DictEntity, DictDto>().ReverseMap();
            CreateMap<DictItemEntity, DictItemDto>()
                .ForMember(dest => dest.DictCode, opt => opt.MapFrom(src => src.Dict.Code));
            CreateMap<DictItemDto, DictItemEntity>();

        }
    }
}
