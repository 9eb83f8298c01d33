/*
 * Inherits every operation from CrudAppService without overrides: get by id, paged and sorted
 * list, create, update and delete of insurance companies. Its list input has no filter fields, and
 * conversion between entity and DTOs relies on AutoMapper maps for these type pairs.
 */
using System;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.booking.InsuranceCompany;

/// <summary>
/// Standard CRUD over insurance companies.
/// </summary>
public class InsuranceCompanyAppService : CrudAppService<
        InsuranceCompanyEntity,
        InsuranceCompanyDto,
        Guid,
        PagedAndSortedResultRequestDto,
        CreateInsuranceCompanyDto,
        UpdateInsuranceCompanyDto>
{
    public InsuranceCompanyAppService(IRepository<InsuranceCompanyEntity, Guid> repository)
        : base(repository)
    {
    }
}
