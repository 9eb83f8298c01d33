/*
 * Rejects a new reservation when any stored reservation already has exactly the same date and
 * time. The constructor keeps the repository and registers one FluentValidation rule on the
 * reservation date; that rule's predicate queries the repository each time a DTO is validated.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using System;
using System.Linq;
using gardenor.lims.booking.Localization;
using gardenor.lims.booking.Reservation;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.booking.Validator.Reservation;
public class CreateReservationDtoValidator : AbstractValidator<CreateReservationDto>
{
    private readonly IRepository<ReservationEntity, Guid> Repository;





    public CreateReservationDtoValidator(IRepository<ReservationEntity, Guid> repository, IStringLocalizer<bookingResource> localizer)
    {
        Repository = repository;


        RuleFor(x => new { x.ReservationDate })
            .Must(paramters => NotReservedBookingTime(paramters.ReservationDate))
            .WithMessage(localizer["Booking:402"])
            .WithName(nameof(CreateReservationDto.ReservationDate));

    }

    private bool NotReservedBookingTime(DateTime registerationDate)
    {
        // Waits synchronously on the existence query. The match is exact DateTime equality, so
        // 10:00:00 and 10:00:01 count as different slots.
        return !Repository.AnyAsync(x => x.ReservationDate == registerationDate).Result;
    }


}
