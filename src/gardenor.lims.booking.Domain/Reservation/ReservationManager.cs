/*
 * Implements IReservationManager over a generic reservation repository and a Guid generator.
 * Building an entity does not save it; CreateAsync inserts it. The list pipeline returns an
 * IQueryable at each step, so nothing runs against the database until the caller executes it. The
 * single-field updates only change the loaded entity, while UpdateDetalisAsync and the
 * service-item removal also pass it to the repository's update.
 */
using System.Linq.Dynamic.Core;
using gardenor.lims.booking.Enums;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;

namespace gardenor.lims.booking.Reservation;

public class ReservationManager : IReservationManager, ITransientDependency
{
    private readonly IRepository<ReservationEntity, Guid> _repository;
    private readonly IGuidGenerator _guidGenerator;

    public ReservationManager(IRepository<ReservationEntity, Guid> repository, IGuidGenerator guidGenerator)
    {
        _repository = repository;
        _guidGenerator = guidGenerator;
    }

    public ReservationEntity GetConstuctedReservationEntityAsync(Guid patientId, DateTime reservationDate, string[] files, RequestStatusEnum requestStatus)
    {
        return new ReservationEntity(_guidGenerator.Create(), patientId, reservationDate, files, requestStatus);
    }

    public Task<ReservationEntity> CreateAsync(ReservationEntity entity)
    {
        return _repository.InsertAsync(entity);
    }

    public Task<ReservationEntity> UpdateAsync(ReservationEntity entity)
    {
        return _repository.UpdateAsync(entity);
    }

    public Task<ReservationEntity> GetAsync(Guid id)
    {
        // The repository throws EntityNotFoundException for an unknown id, which AbpActionFilter
        // answers with 404 when an action lets it through.
        return _repository.GetAsync(id);
    }

    public Task Delete(Guid id)
    {
        return _repository.DeleteAsync(id);
    }

    public Task<List<ReservationEntity>> GetReservationByPatientIdAsync(Guid patientId)
    {
        return _repository.GetListAsync(x => x.PatientId == patientId);
    }

    public async Task<IQueryable<ReservationEntity>> CreatFilteredQueryAsync(DateTime? fromDate, DateTime? toDate, Guid? patientId)
    {
        // Bounds are inclusive, and each filter is added only when its value is given: with only
        // fromDate set, every reservation of any patient on or after that moment matches.
        return (await _repository.GetQueryableAsync())
            .WhereIf(fromDate.HasValue, x => x.ReservationDate >= fromDate)
            .WhereIf(toDate.HasValue, x => x.ReservationDate <= toDate)
            .WhereIf(patientId.HasValue, x => x.PatientId == patientId);
    }

    public IQueryable<ReservationEntity> ApplySorting(IQueryable<ReservationEntity> query, string? sorting)
    {
        // With no sorting given, the newest reservation comes first; otherwise
        // System.Linq.Dynamic.Core parses the string, so "ReservationDate desc" works and an
        // unknown property name throws.
        return string.IsNullOrWhiteSpace(sorting) ? query.OrderByDescending(x => x.ReservationDate) : query.OrderBy(sorting);
    }

    public IQueryable<ReservationEntity> ApplyPaging(IQueryable<ReservationEntity> query, int skipCount, int maxResultCount)
    {
        // Skips, then takes: skipCount 20 and maxResultCount 10 give rows 21 to 30 of the sorted
        // query.
        return query.PageBy(skipCount, maxResultCount);
    }

    public Task<ReservationEntity> UpdateDetalisAsync(ReservationEntity entity, DateTime reservationDate, string[] files, RequestStatusEnum requestStatus)
    {
        entity.ReservationDate = reservationDate;
        entity.Files = files;
        entity.RequestStatus = requestStatus;
        return _repository.UpdateAsync(entity);
    }

    public ReservationEntity UpdateFilesAsync(ReservationEntity entity, string[] files)
    {
        entity.Files = files;
        return entity;
    }

    public ReservationEntity UpdateReservationDate(ReservationEntity entity, DateTime reservationDate)
    {
        entity.ReservationDate = reservationDate;
        return entity;
    }

    public ReservationEntity UpdateRequestStatus(ReservationEntity entity, RequestStatusEnum requestStatus)
    {
        entity.RequestStatus = requestStatus;
        return entity;
    }

    public async Task<bool> DeleteServiceValueObjectByServiceValueObjectIdAsync(Guid reservationId, Guid serviceValueObjectId)
    {
        var entity = await _repository.GetAsync(reservationId);
        // Owned service items load together with the reservation. RemoveAll returns how many items
        // matched, and the update below runs even when none did.
        var removed = entity.ReservationServicesCollection.RemoveAll(x => x.ServiceValueObjectId == serviceValueObjectId) > 0;
        await _repository.UpdateAsync(entity);
        return removed;
    }
}
