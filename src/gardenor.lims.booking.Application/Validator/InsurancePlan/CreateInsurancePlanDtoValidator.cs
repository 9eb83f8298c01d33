/*
 * Rejects a create request for an insurance plan whose Name is already taken. The name check runs
 * as a synchronous Must predicate against the plan repository and reports a localized message
 * under the property name "Name".
 */
using System;
using FluentValidation;
using gardenor.lims.booking.InsurancePlan;
using Volo.Abp.Application.Dtos;
using Microsoft.Extensions.Localization;
using gardenor.lims.booking.Localization;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.booking.Validator.InsurancePlan
{

    public class CreateInsurancePlanDtoValidator : AbstractValidator<CreateInsurancePlanDto>
    {
        private readonly IRepository<InsurancePlanEntity, Guid> Repository;

        public CreateInsurancePlanDtoValidator(IRepository<InsurancePlanEntity, Guid> repository, IStringLocalizer<bookingResource> localizer)
        {
            Repository = repository;
            RuleFor(x => x.Name).Must(NotExistsInsurancePlanName).WithMessage(localizer["Booking:411"]).WithName("Name");

        }


        private bool NotExistsInsurancePlanName(string name)
        {
            // Both sides are lowercased and trimmed, so "Gold " and "gold" count as the same name.
            // The check returns false, failing validation, as soon as any stored plan matches.
            return !Repository.AnyAsync(x => x.Name.ToLower().Trim() == name.ToLower().Trim()).Result;
        }
    }


}
