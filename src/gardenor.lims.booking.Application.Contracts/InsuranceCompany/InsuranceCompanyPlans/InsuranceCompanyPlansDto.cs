/*
 * A plan row flattened with its company's name, and a list request that carries an optional
 * InsuranceCompanyId besides paging and sorting.
 */
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.booking.InsuranceCompany.InsuranceCompanyPlans;

public class InsuranceCompanyPlansDto : EntityDto<Guid>
{
    public string PlanName { get; set; }
    public string InsuranceCompanyName { get; set; }
}

// Sorting takes the keys insuranceCompanyName and planName.
public class InsuranceCompanyPlansGetListDto : PagedAndSortedResultRequestDto
{
    public Guid? InsuranceCompanyId { get; set; }
}
