/*
 * Plan shapes and the plan CRUD contract. A plan is tied to a company by InsuranceCompanyId, and
 * the read shape also carries the company's name, which create and update do not take. The list
 * request adds optional filters: plan ids, company ids whose entries may themselves be null, a
 * name, and WithDetails. The contract's ICrudAppService base derives from IApplicationService,
 * which the controller feature provider looks for.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.booking.InsurancePlan;

public class InsurancePlanDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public Guid InsuranceCompanyId { get; set; }
    public string InsuranceCompanyName { get; set; }
}

public class CreateInsurancePlanDto
{
    public string Name { get; set; }
    public Guid InsuranceCompanyId { get; set; }
}

public class UpdateInsurancePlanDto
{
    public string Name { get; set; }
    public Guid InsuranceCompanyId { get; set; }
}

public class InsurancePlanGetListDto : PagedAndSortedResultRequestDto
{
    public Guid[]? InsurancePlanIds { get; set; }
    public Guid?[]? InsuranceCompanyIds { get; set; }
    public string? Name { get; set; }
    // Loads each plan's company, so that rows carry its name and can be sorted by InsuranceCompany.Name.
    public bool WithDetails { get; set; }
}

public interface IInsurancePlanAppService
    : ICrudAppService<InsurancePlanDto, Guid, InsurancePlanGetListDto, CreateInsurancePlanDto, UpdateInsurancePlanDto>
{
}
