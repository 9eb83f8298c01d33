/*
 * Domain operations on reservations. Callers build an entity with a fresh id, then persist it with
 * CreateAsync. List reads compose a query in three steps, filter, sort and page, which the caller
 * then executes, counting before paging if it needs a total. Besides a full-detail update that
 * saves, it offers single-field setters and the removal of one service item by its id.
 */
using gardenor.lims.booking.Enums;

namespace gardenor.lims.booking.Reservation;

public interface IReservationManager
{
    ReservationEntity GetConstuctedReservationEntityAsync(Guid patientId, DateTime reservationDate, string[] files, RequestStatusEnum requestStatus);
    Task<ReservationEntity> CreateAsync(ReservationEntity entity);
    Task<ReservationEntity> UpdateAsync(ReservationEntity entity);
    Task<ReservationEntity> GetAsync(Guid id);
    Task Delete(Guid id);
    Task<List<ReservationEntity>> GetReservationByPatientIdAsync(Guid patientId);
    Task<IQueryable<ReservationEntity>> CreatFilteredQueryAsync(DateTime? fromDate, DateTime? toDate, Guid? patientId);
    IQueryable<ReservationEntity> ApplySorting(IQueryable<ReservationEntity> query, string? sorting);
    IQueryable<ReservationEntity> ApplyPaging(IQueryable<ReservationEntity> query, int skipCount, int maxResultCount);
    Task<ReservationEntity> UpdateDetalisAsync(ReservationEntity entity, DateTime reservationDate, string[] files, RequestStatusEnum requestStatus);
    // The synchronous updates change the loaded entity; the request's unit of work saves it.
    ReservationEntity UpdateFilesAsync(ReservationEntity entity, string[] files);
    ReservationEntity UpdateReservationDate(ReservationEntity entity, DateTime reservationDate);
    ReservationEntity UpdateRequestStatus(ReservationEntity entity, RequestStatusEnum requestStatus);
    /// <summary>
    /// Gives true only if an item with that id was found and removed.
    /// </summary>
    Task<bool> DeleteServiceValueObjectByServiceValueObjectIdAsync(Guid reservationId, Guid serviceValueObjectId);
}
