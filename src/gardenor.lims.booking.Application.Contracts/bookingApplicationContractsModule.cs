/*
 * An ABP module with no configuration, marking this contracts assembly for the module system.
 */
using Volo.Abp.Modularity;

namespace gardenor.lims.booking;

public class bookingApplicationContractsModule : AbpModule
{
}
