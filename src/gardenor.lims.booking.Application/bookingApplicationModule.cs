/*
 * Declares the booking application module and its dependencies, which ABP initializes before this
 * module. It registers AutoMapper as this module's object mapper and loads every profile from this
 * assembly.
 */
using gardenor.lims.filemanagement;
using gardenor.lims.shared;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.FluentValidation;
using Volo.Abp.Modularity;

namespace gardenor.lims.booking;

[DependsOn(
    typeof(sharedApplicationModule),
    typeof(bookingDomainModule),
    typeof(bookingApplicationContractsModule),
     typeof(filemanagementApplicationModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpFluentValidationModule),
    typeof(Volo.Abp.AutoMapper.AbpAutoMapperModule))]
public class bookingApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Registers the mapper under this module's context, which matches the ObjectMapperContext
        // set by the booking service base class.
        context.Services.AddAutoMapperObjectMapper<bookingApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
        {
            // With validate false, startup skips the AutoMapper configuration check, so
            // destination members without a source stay unset instead of failing.
            options.AddMaps<bookingApplicationModule>(validate: false);
        });
    }
}
