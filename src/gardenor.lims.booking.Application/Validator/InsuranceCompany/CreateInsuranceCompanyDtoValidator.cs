/*
 * Rejects a create request for an insurance company whose Name matches one already stored, using a
 * FluentValidation rule that queries the repository. The failure message is looked up through the
 * localizer, and the reported property name is fixed as "Name".
 */
using System;
using FluentValidation;
using gardenor.lims.booking.InsuranceCompany;
using Volo.Abp.Application.Dtos;
using Microsoft.Extensions.Localization;
using gardenor.lims.booking.Localization;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.booking.Validator.InsuranceCompany
{

    public class CreateInsuranceCompanyDtoValidator : AbstractValidator<CreateInsuranceCompanyDto>
    {
        private readonly IRepository<InsuranceCompanyEntity, Guid> Repository;

        public CreateInsuranceCompanyDtoValidator(IRepository<InsuranceCompanyEntity, Guid> repository, IStringLocalizer<bookingResource> localizer)
        {
            Repository = repository;
            RuleFor(x => x.Name).Must(NotExistsInsuranceCompanyName).WithMessage(localizer["Booking:410"]).WithName("Name");

        }


        private bool NotExistsInsuranceCompanyName(string name)
        {
            // Both names are lowercased and trimmed, so " Acme " matches a stored "acme".
            // `.Result` blocks until AnyAsync answers, and the negation lets the rule pass only
            // when no match exists.
            return !Repository.AnyAsync(x => x.Name.ToLower().Trim() == name.ToLower().Trim()).Result;
        }
    }


}
