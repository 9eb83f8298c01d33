/*
 * Rejects a create request for a service whose Name already exists in the service repository. A
 * single rule on Name calls the duplicate check and attaches a localized message when it fails.
 */
using System;
using FluentValidation;
using gardenor.lims.booking.LimsService;
using Volo.Abp.Application.Dtos;
using Microsoft.Extensions.Localization;
using gardenor.lims.booking.Localization;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.booking.Validator.LimsService
{

    public class CreateLimsServiceDtoValidator : AbstractValidator<CreateLimsServiceDto>
    {
        private readonly IRepository<LimsServiceEntity, Guid> Repository;

        public CreateLimsServiceDtoValidator(IRepository<LimsServiceEntity, Guid> repository, IStringLocalizer<bookingResource> localizer)
        {
            Repository = repository;
            RuleFor(x => x.Name).Must(NotExistsLimsServiceName).WithMessage(localizer["Booking:412"]).WithName("Name");

        }


        private bool NotExistsLimsServiceName(string name)
        {
            // Names are compared after lowercasing and trimming, so "Blood Test" equals " blood
            // test". The async query is waited on through `.Result` because Must expects a bool.
            return !Repository.AnyAsync(x => x.Name.ToLower().Trim() == name.ToLower().Trim()).Result;
        }
    }


}
