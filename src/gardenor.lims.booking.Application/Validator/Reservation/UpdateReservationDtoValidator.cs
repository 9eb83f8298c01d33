/*
 * Rejects an updated reservation when a reservation belonging to a different patient already holds
 * the same date and time. The rule reads the patient id and the date together and passes both to a
 * repository query, so the patient's own reservations at that time never count as a clash.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using System;
using System.Linq;
using gardenor.lims.booking.Localization;
using gardenor.lims.booking.Reservation;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.booking.Validator.Reservation;


public class UpdateReservationDtoValidator : AbstractValidator<UpdateReservationDto>
{
    private readonly IRepository<ReservationEntity, Guid> Repository;



    public UpdateReservationDtoValidator(IRepository<ReservationEntity, Guid> repository, IStringLocalizer<bookingResource> localizer)
    {
        Repository = repository;

        RuleFor(x => new { x.PatientId, x.ReservationDate })
         .Must(paramters => NotReservedBookingTime(paramters.PatientId, paramters.ReservationDate))
             .WithMessage(localizer["Booking:402"])
            .WithName(nameof(CreateReservationDto.ReservationDate));
    }

    private bool NotReservedBookingTime(Guid patientId, DateTime registerationDate)
    {
        // Example: patient A moving to 10:00 passes if only A's reservations are at 10:00, and
        // fails if patient B holds 10:00.
        return !Repository.GetQueryableAsync().Result.Any(x => x.ReservationDate == registerationDate && x.PatientId != patientId);
    }

}
