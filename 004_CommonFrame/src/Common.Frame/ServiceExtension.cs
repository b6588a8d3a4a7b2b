/*
 * Registers the frame module for dependency injection and can rebuild its database with seed data.
 * AddFrameService fills a new DatabaseOptions through the caller's action. It then registers
 * FrameContext with the chosen provider and interceptors, the repositories, AutoMapper and the
 * scoped services. ResetFrameData must run after it, because it resolves those registrations from
 * a temporary provider, drops and recreates the database, and saves mapped seed entities.
 */
using Common.Frame.Contexts;
using Common.Frame.Enums;
using Common.Frame.Mappers;
using Common.Frame.Services.Account;
using Common.Frame.Services.Frame;
using Common.Utility.Helper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Common.EntityFramework;
using Common.Frame.Dtos.Account;
using Common.Frame.Entities.Frame;
using Common.Frame.Entities.Account;
using Common.Frame.Dtos.Frame;
using AutoMapper;

namespace Common.Frame;

public static class ServiceExtension
{
    /// <summary>
    /// setupAction runs once, immediately, on a new DatabaseOptions. The DbContext lambda below
    /// captures that same instance and reads it whenever context options are built.
    /// </summary>
    public static IServiceCollection AddFrameService(this IServiceCollection services, Action<DatabaseOptions> setupAction)
    {
        DatabaseOptions serviceOptions = new DatabaseOptions();
        setupAction.Invoke(serviceOptions);

        services.AddDbContext<FrameContext>(options =>
        {
            // Each supported DatabaseType maps to its provider extension. Any other value throws
            // when the context options are first built, not during registration.
            switch (serviceOptions.DatabaseType)
            {
                case DatabaseType.SqlServer:
                    options.UseSqlServer(serviceOptions.ConnectionString);
                    break;
                case DatabaseType.MySql:
                    // The MySQL provider is given a fixed server version of 8.0.29 instead of
                    // querying the server for it.
                    options.UseMySql(serviceOptions.ConnectionString, new MySqlServerVersion(new Version(8, 0, 29)));
                    break;
                case DatabaseType.PostgreSql:
                    options.UseNpgsql(serviceOptions.ConnectionString);
                    break;
                case DatabaseType.SQLite:
                    options.UseSqlite(serviceOptions.ConnectionString);
                    break;
                default:
                    throw new Exception("暂不支持数据库");
            }
            // Sensitive data logging and detailed errors are turned on for every provider, so
            // parameter values can appear in logs and exception messages.
            options.EnableSensitiveDataLogging(true);
            options.EnableDetailedErrors(true);
            // With default options this adds the single AuditInterceptor. Replacing the list in
            // setupAction replaces that interceptor as well.
            options.AddInterceptors(serviceOptions.Interceptors);
        });
        // The scoped lifetime matches services such as AuditLogService and ConfigService, which
        // take the unit of work and repositories in their constructors.
        services.AddEFRepository(ServiceLifetime.Scoped);
        // Loads the mapping profiles from the assembly that contains MapperProfile. ResetFrameData
        // relies on these maps to turn seed DTOs into entities.
        services.AddAutoMapper(typeof(MapperProfile));

        #region Service
        services.AddScoped<IUserService, UserService>();
        services.AddScoped<IRoleService, RoleService>();
        services.AddScoped<IPermissionService, PermissionService>();
        services.AddScoped<IUserLogService, UserLogService>();
        services.AddScoped<IAuditLogService, AuditLogService>();
        services.AddScoped<IConfigService, ConfigService>();
        services.AddScoped<IDictService, DictService>();
        services.AddScoped<IDictItemService, DictItemService>();
        #endregion

        return services;
    }




    /// <summary>
    /// Destructive: it deletes and recreates the whole database. It needs FrameContext and IMapper
    /// registered, so call it after AddFrameService; otherwise GetRequiredService throws
    /// InvalidOperationException.
    /// </summary>
    public static IServiceCollection ResetFrameData(this IServiceCollection services)
    {
        // A separate provider is built from the current registrations. The using declaration
        // disposes it, and the context it created, when the method returns.
        using var provider = services.BuildServiceProvider();
        var context = provider.GetRequiredService<FrameContext>();
        var mapper = provider.GetRequiredService<IMapper>();

        // EnsureDeleted drops the database with all its data. EnsureCreated then builds the schema
        // straight from the model, without migrations.
        context.Database.EnsureDeleted();
        context.Database.EnsureCreated();

        // 初始化用户
        var userDtos = new List<UserDto>
        {
            new UserDto
            {
                // The password is stored as the SecurityHelper.HashMD5 result of the default text,
                // and IsSystem marks this seed account.
                Username = "Admin",Password=SecurityHelper.HashMD5("123456"),Name="管理",Nick = "管理",Gender="Unknown",Birthday=new DateTime(1988,08,08),
                Phone="18888888888",Mail="admin@mail.example",QQ="18888888888",Weixin="18888888888",Avatar="",IsOnline=false,IsSystem=true
            }
        };
        var userEntities = mapper.Map<List<UserEntity>>(userDtos);
        context.AddRange(userEntities);


        //初始化权限
        var permissionDtos = new List<PermissionDto>();
        // Each parent menu is added before its children, because every child reads ParentId from
        // the parent already in the list. If the Code lookup finds nothing, FirstOrDefault yields
        // null and .Id throws.
        permissionDtos.Add(new PermissionDto { Type="Menu", Code="Account", Name="系统管理", Icon="fa-fw fa-solid fa-gear", Method="Get", Target="#", SortNumber=1 });
        permissionDtos.AddRange(new List<PermissionDto>
            {
                new PermissionDto { ParentId=permissionDtos.FirstOrDefault(e=>e.Code=="Account").Id, Type="Menu", Code="User", Name="用户管理", Icon="fa-fw fa-solid fa-caret-right", Method="Get", Target="/Account/User/Index/", SortNumber=1 },
                new PermissionDto { ParentId=permissionDtos.FirstOrDefault(e=>e.Code=="Account").Id, Type="Menu", Code="Role", Name="角色管理", Icon="fa-fw fa-solid fa-caret-right", Method="Get", Target="/Account/Role/Index/", SortNumber=2 },
                new PermissionDto { ParentId=permissionDtos.FirstOrDefault(e=>e.Code=="Account").Id, Type="Menu", Code="Permission", Name="权限管理", Icon="fa-fw fa-solid fa-caret-right", Method="Get", Target="/Account/Permission/Index/", SortNumber=3 },
                new PermissionDto { ParentId=permissionDtos.FirstOrDefault(e=>e.Code=="Account").Id, Type="Menu", Code="UserLog", Name="用户日志", Icon="fa-fw fa-solid fa-caret-right", Method="Get", Target="/Account/UserLog/Index/", SortNumber=4 }
            });
        permissionDtos.Add(new PermissionDto { Type="Menu", Code="Frame", Name="基础管理", Icon="fa-fw fa-solid fa-server", Method="Get", Target="#", SortNumber=2 });
        permissionDtos.AddRange(new List<PermissionDto>
            {
                new PermissionDto { ParentId=permissionDtos.FirstOrDefault(e=>e.Code=="Frame").Id, Type="Menu", Code="AuditLog", Name="审计日志", Icon="fa-fw fa-solid fa-caret-right", Method="Get", Target="/Frame/AuditLog/Index/", SortNumber=1 },
                new PermissionDto { ParentId=permissionDtos.FirstOrDefault(e=>e.Code=="Frame").Id, Type="Menu", Code="Dict", Name="字典管理", Icon="fa-fw fa-solid fa-caret-right", Method="Get", Target="/Frame/Dict/Index/", SortNumber=2 },
                new PermissionDto { ParentId=permissionDtos.FirstOrDefault(e=>e.Code=="Frame").Id, Type="Menu", Code="Config", Name="配置管理", Icon="fa-fw fa-solid fa-caret-right", Method="Get", Target="/Frame/Config/Index/", SortNumber=3 }
            });
        // The tree now holds 9 permissions: Account with 4 children and Frame with 3, with each
        // level ordered by SortNumber.
        var permissionEntities = mapper.Map<List<PermissionEntity>>(permissionDtos);
        context.AddRange(permissionEntities);

        //初始化字典
        var dictDtos = new List<DictDto>();
        var dictItemDtos = new List<DictItemDto>();

        // Dictionaries and their items go into two lists. Each item takes DictId from the
        // dictionary DTO added just before it, using the same lookup pattern as the permissions,
        // which gives 3 dictionaries and 9 items (3 + 2 + 4).
        dictDtos.Add(new DictDto { Code = "UserGender", Name = "用户性别" });
        dictItemDtos.AddRange(new List<DictItemDto> {
                new DictItemDto{DictId= dictDtos.FirstOrDefault(e=> e.Code == "UserGender").Id, Code="Unknown", Name="未知", SortNumber=1 },
                new DictItemDto{DictId= dictDtos.FirstOrDefault(e=> e.Code == "UserGender").Id, Code="Male",    Name="男",    SortNumber=2 },
                new DictItemDto{DictId= dictDtos.FirstOrDefault(e=> e.Code == "UserGender").Id, Code="Female",  Name="女",    SortNumber=3 }
            });

        dictDtos.Add(new DictDto { Code = "PermissionType", Name = "权限类型" });
        dictItemDtos.AddRange(new List<DictItemDto> {
                new DictItemDto{DictId= dictDtos.FirstOrDefault(e=> e.Code == "PermissionType").Id, Code="Menu", Name="菜单", SortNumber=1 },
                new DictItemDto{DictId= dictDtos.FirstOrDefault(e=> e.Code == "PermissionType").Id, Code="Button", Name="按钮", SortNumber=2 }
            });

        dictDtos.Add(new DictDto { Code = "PermissionMethod", Name = "权限方法" });
        dictItemDtos.AddRange(new List<DictItemDto> {
                new DictItemDto{DictId= dictDtos.FirstOrDefault(e=> e.Code == "PermissionMethod").Id, Code="Get", Name="Get", SortNumber=1 },
                new DictItemDto{DictId= dictDtos.FirstOrDefault(e=> e.Code == "PermissionMethod").Id, Code="Post", Name="Post", SortNumber=2 },
                new DictItemDto{DictId= dictDtos.FirstOrDefault(e=> e.Code == "PermissionMethod").Id, Code="Put", Name="Put", SortNumber=3 },
                new DictItemDto{DictId= dictDtos.FirstOrDefault(e=> e.Code == "PermissionMethod").Id, Code="Delete", Name="Delete", SortNumber=4 }
            });

        var dictEntities = mapper.Map<List<DictEntity>>(dictDtos);
        context.AddRange(dictEntities);
        var dictItemEntities = mapper.Map<List<DictItemEntity>>(dictItemDtos);
        context.AddRange(dictItemEntities);

        // Nothing is written before this point. One SaveChanges call inserts the users,
        // permissions, dictionaries and items together.
        context.SaveChanges();

        return services;
    }
}
