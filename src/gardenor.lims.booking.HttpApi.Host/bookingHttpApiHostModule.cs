/*
 * Host module. Its PreConfigureServices hands bookingApplicationModule's assembly to
 * AbpAspNetCoreMvcModule, which reads it while configuring services, so the app services there
 * become endpoints. bookingDbContext uses SQLite with the Default connection string. At startup a
 * scope resolves the context, and EnsureCreated creates the database and its schema only if the
 * database does not exist; it does not change an existing schema.
 */
using gardenor.lims.adminpanel;
using Microsoft.EntityFrameworkCore;
using Volo.Abp;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace gardenor.lims.booking;

[DependsOn(
    typeof(bookingApplicationModule),
    typeof(adminpanelApplicationModule),
    typeof(AbpAspNetCoreMvcModule))]
public class bookingHttpApiHostModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        PreConfigure<AbpAspNetCoreMvcOptions>(options => options.ConventionalControllers.Add(typeof(bookingApplicationModule).Assembly));
    }

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAbpDbContext<bookingDbContext>((services, options) =>
            options.UseSqlite(services.GetRequiredService<IConfiguration>().GetConnectionString("Default")));
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        using var scope = context.ServiceProvider.CreateScope();
        scope.ServiceProvider.GetRequiredService<bookingDbContext>().Database.EnsureCreated();
    }
}
