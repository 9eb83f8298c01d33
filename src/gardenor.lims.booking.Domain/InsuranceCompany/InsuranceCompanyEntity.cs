/*
 * An insurance company entity with a Guid key and a name.
 */
using Volo.Abp.Domain.Entities;

namespace gardenor.lims.booking.InsuranceCompany;

public class InsuranceCompanyEntity : Entity<Guid>
{
    public string Name { get; set; }
}
