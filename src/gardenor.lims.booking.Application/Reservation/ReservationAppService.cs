/*
 * Exposes reservation operations over HTTP-style application methods: create, read, list, update,
 * cancel or confirm, and attachment upload. Most methods load the entity through
 * IReservationManager, apply a change through the manager or the entity, and convert the result
 * with BookingTypeConverterHelper. Create and the files, date and services updates publish a
 * distributed event stamped with the current tenant name, but only when the reservation has a
 * non-empty PatientId. The lazily resolved patient service enriches list results one reservation
 * at a time. ChangeRequestStatusAsync is the single entry point that routes status changes to the
 * cancel or confirm method.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using gardenor.lims.adminpanel.Patient;
using gardenor.lims.adminpanel.services;
using gardenor.lims.booking.bookingEvents.TenantEvents;
using gardenor.lims.booking.bookingEvents.TenantEvents.CommonEvents;
using gardenor.lims.booking.EventArgs.Reservation;
using gardenor.lims.booking.Localization;
using gardenor.lims.booking.ServiceValueObjects;
using gardenor.lims.filemanagement.Files;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Content;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EventBus.Distributed;

namespace gardenor.lims.booking.Reservation
{
    /// <summary>
    /// Logger, CurrentTenant, GuidGenerator, AsyncExecuter and LazyServiceProvider used below are
    /// not declared here, so they come from the base class.
    /// </summary>
    public class ReservationAppService : bookingAppService, IReservationAppService
    {
        public IDistributedEventBus DistributedEventBus;
        IStringLocalizer<bookingResource> Localizer;
        private readonly IReservationManager ReservationManager;
        private readonly IFilesAppService FilesAppService;


        /// <summary>
        /// Resolved on first use rather than injected through the constructor; used only by the two
        /// list methods to fill patient details.
        /// </summary>
        private IPatientAppService PatientAppService => LazyServiceProvider.LazyGetRequiredService<IPatientAppService>();
        public ReservationAppService(
            IReservationManager reservationManager,
            IFilesAppService filesAppService,
            IDistributedEventBus distributedEventBus,
            IStringLocalizer<bookingResource> localizer
        )

        {
            ReservationManager = reservationManager;
            FilesAppService = filesAppService;
            DistributedEventBus = distributedEventBus;
            Localizer = localizer;

        }
        /// <summary>
        /// general function for write a logic for updating reserve status using options in status enum 
        /// </summary>
        public async Task<ReservationDto> ChangeRequestStatusAsync(Guid id, UpdateReservationDto input)
        {
            // Any status other than Cancel or Confirm leaves the reservation untouched, and the
            // caller receives this empty DTO.
            var ret = new ReservationDto();
            if (input.RequestStatus == Enums.RequestStatusEnum.Cancel)
            {
                ret = await CancelReservationAsync(id, input.RequestStatus).ConfigureAwait(false);
            }
            else if (input.RequestStatus == Enums.RequestStatusEnum.Confirm)
            {
                // Confirm goes through the method that also publishes a status event; cancel does
                // not publish.
                ret = await ConfirmReservationWithPatientCode(id, input.RequestStatus).ConfigureAwait(false);
            }
            return ret;
        }
        /// <summary>
        /// createing new reservation for patient 
        /// </summary>
        public async Task<ReservationDto> CreateAsync(CreateReservationDto input)
        {
            // If the created entity has an empty PatientId, the reservation is still created, but
            // no event is sent and this empty DTO is returned.
            var ret = new ReservationDto();
            // The catch rethrows the original exception unchanged, so any failure reaches the
            // caller exactly as without the try.
            try
            {
                var entity = BookingTypeConverterHelper.ToReservationEntity(input, ReservationManager, GuidGenerator);
                // The entity is replaced by the instance the manager returns, so the event and the
                // DTO are built from that instance, not from the converted input.
                entity = await ReservationManager.CreateAsync(entity).ConfigureAwait(false);
                if (entity.PatientId != Guid.Empty)
                {
                    var eto = BookingTypeConverterHelper.ToReservationCreateEto(entity);
                    eto.TenantName = CurrentTenant?.Name;
                    // The two true arguments ask ABP to publish when the unit of work completes
                    // and to use the outbox if one is configured.
                    await DistributedEventBus.PublishAsync(eto, true, true).ConfigureAwait(false);
                    Logger.LogInformation("Booking Create event published");
                    ret = await BookingTypeConverterHelper.ToReservationDto(entity).ConfigureAwait(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
            return ret;
        }

        public async Task DeleteAsync(Guid id)
        {
            await ReservationManager.Delete(id).ConfigureAwait(false);
        }

        public async Task<ReservationDto> GetAsync(Guid id)
        {
            // Unlike the list methods, no patient is looked up here, so the DTO is built from the
            // entity alone.
            var entity = await ReservationManager.GetAsync(id).ConfigureAwait(false);
            var entityDtos = await BookingTypeConverterHelper.ToReservationDto(entity).ConfigureAwait(false);
            return entityDtos;
        }

        public async Task<List<ReservationDto>> GetReservationByPatientIdAsync(Guid patientId)
        {
            // Each reservation costs one patient-service call, made one after another, so the time
            // grows with the number of reservations.
            List<ReservationEntity> reservations = await ReservationManager.GetReservationByPatientIdAsync(patientId).ConfigureAwait(false);
            var entityDtos = new List<ReservationDto>();
            foreach (var o in reservations)
            {
                PatientDto patient = null;
                var result = await PatientAppService.GetAsync(o.PatientId).ConfigureAwait(false);
                // A failed or empty patient lookup does not throw; the DTO is then built with a
                // null patient.
                if (result.IsSuccess && result.ValueOrDefault != null)
                {
                    patient = result.ValueOrDefault;

                }

                var dto = await BookingTypeConverterHelper.ToReservationDto(o, patient).ConfigureAwait(false);
                entityDtos.Add(dto);

            }

            return entityDtos;
        }


        public async Task<PagedResultDto<ReservationDto>> GetListAsync(ReservationGetListDto input)
        {
            // Blank or whitespace means no lower bound. Any other value must match "yyyy-MM-dd
            // HH:mm:ss" exactly in the invariant culture; a date with no time part makes
            // ParseExact throw FormatException.
            var fromDate = string.IsNullOrWhiteSpace(input.Datefrom) ? (DateTime?)null : DateTime.ParseExact(input.Datefrom, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            var toDate = string.IsNullOrWhiteSpace(input.Dateto) ? (DateTime?)null : DateTime.ParseExact(input.Dateto, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            var query = await ReservationManager.CreatFilteredQueryAsync(fromDate, toDate, input.PatientId).ConfigureAwait(false);
            // The status filter is added only when the caller supplies one; otherwise every status
            // matches.
            query = query.WhereIf(input.BookingStatus.HasValue, c => c.RequestStatus == input.BookingStatus);

            // Counting before sorting and paging makes TotalCount cover all matches. For example,
            // 45 matches with MaxResultCount 10 give TotalCount 45 and at most 10 items.
            var totalCount = await AsyncExecuter.CountAsync(query).ConfigureAwait(false);
            // Sorting must come before paging, or each page would be cut from an unordered
            // sequence.
            query = ReservationManager.ApplySorting(query, input.Sorting);
            query = ReservationManager.ApplyPaging(query, input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter
                 .ToListAsync(query)
                 .ConfigureAwait(false);
            var entityDtos = new List<ReservationDto>();
            foreach (var o in entities)
            {

                PatientDto patient = null;
                var result = await PatientAppService.GetAsync(o.PatientId).ConfigureAwait(false);
                if (result.IsSuccess && result.ValueOrDefault != null)
                {
                    patient = result.ValueOrDefault;

                }

                var dto = await BookingTypeConverterHelper.ToReservationDto(o, patient).ConfigureAwait(false);
                entityDtos.Add(dto);

            }
            return new PagedResultDto<ReservationDto>(totalCount, entityDtos);
        }

        public async Task<PagedResultDto<ReservationServiceValueObjectDto>> GetReservationServicesByReservationIdAsync(Guid id)
        {
            var reservationEntity = await ReservationManager.GetAsync(id).ConfigureAwait(false);

            // Both the ids and the display names of each service item are copied, so the caller
            // needs no further lookups.
            var reservationServices = reservationEntity.ReservationServicesCollection.Select(o => new ReservationServiceValueObjectDto
            {
                ServiceValueObjectId = o.ServiceValueObjectId,
                InsuranceCompanyId = o.InsuranceCompanyId,
                PricePlanId = o.PricePlanId,
                ServiceId = o.ServiceId,

                InsuranceCompany = o.InsuranceCompany,
                PricePlan = o.PricePlan,
                ServiceName = o.ServiceName,
            }).ToList();
            // No paging is applied: the whole collection is returned, and TotalCount equals the
            // number of items.
            return new PagedResultDto<ReservationServiceValueObjectDto>
            {
                Items = reservationServices,
                TotalCount = reservationServices.Count
            };
        }

        public async Task<UpdateReservationDto> GetUpdateReservationDtoByIdAsync(Guid id)
        {
            // Reuses GetAsync so the update form is filled from the same DTO conversion, then
            // reshaped into the update DTO.
            var result = await GetAsync(id).ConfigureAwait(false);
            var entityDto = BookingTypeConverterHelper.ToUpdateReservationDto(result);
            return entityDto;
        }
        public async Task<ReservationDto> UpdateAsync(Guid id, UpdateReservationDto input)
        {
            var entity = await ReservationManager.GetAsync(id).ConfigureAwait(false);
            // Date, files and status are applied in one manager call; unlike the separate update
            // methods, this path publishes no event.
            var result = await BookingTypeConverterHelper.ToReservationDto(

                     await ReservationManager.UpdateDetalisAsync(entity, input.ReservationDate, input.Files, input.RequestStatus).ConfigureAwait(false)

                     ).ConfigureAwait(false);
            return result;
        }

        public async Task<ReservationDto> UpdateFilesAsync(Guid bookingId, string[] files)
        {
            var entity = await ReservationManager.GetAsync(bookingId).ConfigureAwait(false);
            // The manager's return value is used directly as the entity; nothing is awaited here
            // before its PatientId is read.
            var updatedEntity = ReservationManager.UpdateFilesAsync(entity, files);

            // Only reservations linked to a patient raise the files-updated event.
            if (updatedEntity.PatientId != Guid.Empty)
            {
                var eto = BookingTypeConverterHelper.ToReservationFilesUpdateEto(updatedEntity);
                eto.TenantName = CurrentTenant?.Name;
                await DistributedEventBus.PublishAsync(eto, true, true).ConfigureAwait(false);
                Logger.LogInformation("Booking  update files event published");
            }

            return await BookingTypeConverterHelper.ToReservationDto(updatedEntity).ConfigureAwait(false);
        }
        public async Task<ReservationDto> UpdateReservationDateAsync(Guid id, UpdateReservationDto input)
        {
            var entity = await ReservationManager.GetAsync(id).ConfigureAwait(false);
            // Applies only the date from the input; the other fields of the update DTO are ignored
            // here.
            var updatedEntity = ReservationManager.UpdateReservationDate(entity, input.ReservationDate);
            // As with files, the date event is published only when a patient is linked.
            if (updatedEntity.PatientId != Guid.Empty)
            {
                var eto = BookingTypeConverterHelper.ToReservationDateUpdateEto(updatedEntity);
                eto.TenantName = CurrentTenant?.Name;
                await DistributedEventBus.PublishAsync(eto, true, true).ConfigureAwait(false);
                Logger.LogInformation("Booking  Update Reservation Date event published");
            }

            return await BookingTypeConverterHelper.ToReservationDto(updatedEntity).ConfigureAwait(false);
        }





        public async Task<ReservationDto> UpdatReservationServicesAsync(Guid id, List<CreateReservationServiceValueObjectDto> ReservationServices)
        {
            var entity = await ReservationManager.GetAsync(id).ConfigureAwait(false);
            // Each incoming item gets a freshly generated id, so sending the same service twice
            // adds it twice. This method does not remove existing items itself, and an empty list
            // still leads to the update call and the event.
            foreach (var item in ReservationServices)
            {
                Guid ReservationServiceValueObjectId = GuidGenerator.Create();
                // Null plan, service or insurance ids are stored as Guid.Empty through the helper
                // below.
                entity.AddReservationServiceItem(ReservationServiceValueObjectId, GuidConverterHelperFunction(item.PricePlanId), item.PricePlan,
                                                                       GuidConverterHelperFunction(item.ServiceId), item.ServiceName,
                                                                       GuidConverterHelperFunction(item.InsuranceCompanyId), item.InsuranceCompany);
            }

            // The manager update runs once, after all items have been added, not once per item.
            var updatedEntity = await ReservationManager.UpdateAsync(entity).ConfigureAwait(false);
            if (updatedEntity.PatientId != Guid.Empty)
            {
                var eto = BookingTypeConverterHelper.ToReservationServicesUpdateEto(updatedEntity);
                eto.TenantName = CurrentTenant?.Name;
                await DistributedEventBus.PublishAsync(eto, true, true).ConfigureAwait(false);
                Logger.LogInformation("Booking  Update Reservation Services event published");
            }

            return await BookingTypeConverterHelper.ToReservationDto(updatedEntity).ConfigureAwait(false);
        }

        public async Task<List<FilesDto>> AddAttachmentListAsync(List<IRemoteStreamContent> streamContentList)
        {

            var filesDtoList = new List<FilesDto>();
            // Streams are uploaded in order, one at a time, so the returned list matches the input
            // order. A failure partway through leaves the earlier uploads and records in place.
            foreach (var item in streamContentList)
            {
                var uploadedFile = await FilesAppService.Upload(item).ConfigureAwait(false);
                // FilePath takes the name returned by the upload, while the client's name is kept
                // separately as OriginalName.
                var ret = await FilesAppService.CreateAsync(
                new CreateUpdateFilesDto()
                {
                    FilePath = uploadedFile.FileName,
                    OriginalName = uploadedFile.OriginalName,
                    ContentType = uploadedFile.ContentType
                }).ConfigureAwait(false);
                filesDtoList.Add(ret);
            }
            return filesDtoList;

        }

        public async Task<bool> DeleteServiceValueObjectByServiceValueObjectIdAsync(Guid reservationId, Guid serviceValueObjectId)
        {
            // Delegates entirely to the manager; the bool is whatever the manager reports.
            return await ReservationManager.DeleteServiceValueObjectByServiceValueObjectIdAsync(reservationId, serviceValueObjectId).ConfigureAwait(false);
        }

        public async Task<ReservationDto> ConfirmReservationWithPatientCode(Guid id, Enums.RequestStatusEnum status)
        {
            var reservationEntityResult = await ReservationManager.GetAsync(id).ConfigureAwait(false);
            // The manager's status update returns the entity used for both the DTO and the event.
            var reservationEntity = ReservationManager.UpdateRequestStatus(reservationEntityResult, status);

            var result = await BookingTypeConverterHelper.ToReservationDto(reservationEntity).ConfigureAwait(false);

            var eto = BookingTypeConverterHelper.ToReservationStatusUpdateEto(reservationEntity);
            // Unlike the other publishing paths, this event is sent even when PatientId is empty,
            // and it carries no TenantName.
            await DistributedEventBus.PublishAsync(eto, true, true).ConfigureAwait(false);
            Logger.LogInformation("Booking  change request status event published");
            return result;

        }

        public async Task<ReservationDto> CancelReservationAsync(Guid id, Enums.RequestStatusEnum status)
        {
            var reservationEntityResult = await ReservationManager.GetAsync(id).ConfigureAwait(false);

            // Cancelling only changes the status and returns the DTO; no event is published.
            var ent = ReservationManager.UpdateRequestStatus(reservationEntityResult, status);
            return await BookingTypeConverterHelper.ToReservationDto(ent).ConfigureAwait(false);
        }

        public Guid GuidConverterHelperFunction(Guid? id)
        {
            // Maps a missing id to Guid.Empty: null gives 00000000-0000-0000-0000-000000000000,
            // and any other value is returned unchanged.
            if (id == null)
                return Guid.Empty;
            return (Guid)id;
        }

    }
}
