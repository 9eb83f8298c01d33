/*
 * A plan belongs to one company through InsuranceCompanyId, with InsuranceCompany as the
 * navigation to it.
 */
using gardenor.lims.booking.InsuranceCompany;
using Volo.Abp.Domain.Entities;

namespace gardenor.lims.booking.InsurancePlan;

public class InsurancePlanEntity : Entity<Guid>
{
    public string Name { get; set; }
    public Guid InsuranceCompanyId { get; set; }
    public InsuranceCompanyEntity InsuranceCompany { get; set; }
}
