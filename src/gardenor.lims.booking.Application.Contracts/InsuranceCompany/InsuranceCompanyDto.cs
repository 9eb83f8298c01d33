/*
 * Read, create and update shapes for an insurance company; only the read shape has an Id, from
 * EntityDto<Guid>.
 */
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.booking.InsuranceCompany;

public class InsuranceCompanyDto : EntityDto<Guid>
{
    public string Name { get; set; }
}

public class CreateInsuranceCompanyDto
{
    public string Name { get; set; }
}

public class UpdateInsuranceCompanyDto
{
    public string Name { get; set; }
}
