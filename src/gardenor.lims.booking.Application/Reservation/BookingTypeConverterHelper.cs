/*
 * Extension methods that convert reservations between request DTOs, the domain entity, the read
 * DTO and event transfer objects. Creation input becomes an entity through the reservation
 * manager, which sets the core fields. A GUID generator supplies one id per service line. The
 * entity then feeds the read DTO and each event object. Service lines are always rebuilt as new
 * ReservationServiceValueObjectDto lists, so callers never receive the entity's own collection.
 */
using gardenor.lims.booking.EventArgs.Reservation;
using gardenor.lims.booking.ValueObjects;
using gardenor.lims.filemanagement.Dto;
using Volo.Abp.Guids;

namespace gardenor.lims.booking.Reservation;

public static class BookingTypeConverterHelper
{
  public static ReservationEntity ToReservationEntity(this CreateReservationDto createInput,IReservationManager reservationManager,IGuidGenerator guidGenerator)
  {
    // The manager builds the entity from patient, date, files and status only; service lines are
    // attached afterwards in the loop below.
    var result = reservationManager.GetConstuctedReservationEntityAsync(createInput.PatientId,createInput.ReservationDate, createInput.Files, createInput.RequestStatus);

    // An empty ReservationServices list yields an entity with no service lines; a null list throws
    // when enumerated.
    foreach (var item in createInput.ReservationServices)
    {
      // A fresh id per line keeps two lines for the same service distinct, e.g. two items with
      // equal ServiceId still get different ids.
      var id=guidGenerator.Create();
      result.AddReservationServiceItem(id,item.PricePlanId, item.PricePlan, item.ServiceId, item.ServiceName, item.InsuranceCompanyId, item.InsuranceCompany);
    }

    return result;
  }
  
  /// <summary>
  /// The patient is optional: when it is null, PatientName and PatientCode stay null and Address
  /// becomes an empty string.
  /// </summary>
  public static async Task<ReservationDto> ToReservationDto(this ReservationEntity input ,adminpanel.Patient.PatientDto patient=null )
  {
    var result = new ReservationDto();
    result.Id = input.Id;
    result.PatientId = input.PatientId;
    result.ReservationDate = input.ReservationDate;
    result.Files = input.Files;
    result.PatientName = patient?.Name;
    result.PatientCode = patient?.Code;
    // The four address parts are joined with "/ ", so a missing part leaves an empty segment; for
    // example country X, state Y, no city and region Z gives "X/ Y/ / Z".
    result.Address= patient?.Address !=null? $"{patient.Address?.CountryName}/ {patient.Address?.StateName}/ {patient.Address?.CityName}/ {patient.Address?.RegionName}" : string.Empty;
    result.RequestStatus = input.RequestStatus;
    // Each projected line carries price plan, service and insurer fields but not the line id
    // created at construction.
    result.ReservationServiceDto = input.ReservationServicesCollection.Select(o => new ReservationServiceValueObjectDto(){ PricePlanId = o.PricePlanId, PricePlan = o.PricePlan, ServiceId = o.ServiceId, ServiceName = o.ServiceName, InsuranceCompanyId = o.InsuranceCompanyId, InsuranceCompany = o.InsuranceCompany}).ToList();
    return result;
  }
  /// <summary>
  /// Only date, status, files, patient id and services are carried over; Id and the patient display
  /// fields are dropped.
  /// </summary>
  public static UpdateReservationDto ToUpdateReservationDto(this ReservationDto input)
  {
    
    var result = new UpdateReservationDto();
    result.ReservationDate = input.ReservationDate;
    result.RequestStatus = input.RequestStatus;
    result.Files = input.Files;
    result.PatientId=input.PatientId;
    // A null ReservationServiceDto makes Select throw rather than produce an empty list.
    result.ReservationServices = input.ReservationServiceDto.Select(o => new ReservationServiceValueObjectDto(){ PricePlanId = o.PricePlanId, PricePlan = o.PricePlan, ServiceId = o.ServiceId, ServiceName = o.ServiceName, InsuranceCompanyId = o.InsuranceCompanyId, InsuranceCompany = o.InsuranceCompany}).ToList();
    
    return result;
     

  }
  /// <summary>
  /// The create event holds date, files, status and services but no Id or PatientId.
  /// </summary>
  public static ReservationCreateEto ToReservationCreateEto(this ReservationEntity input)
  {
    return new ReservationCreateEto()
    {
      ReservationDate = input.ReservationDate,
      Files = input.Files,
      RequestStatus = input.RequestStatus,
      ReservationServices = input.ReservationServicesCollection.Select(o =>
                              new ReservationServiceValueObjectDto()
                              {
                                PricePlanId = o.PricePlanId,
                                PricePlan = o.PricePlan,
                                ServiceId = o.ServiceId,
                                ServiceName = o.ServiceName,
                                InsuranceCompanyId = o.InsuranceCompanyId,
                                InsuranceCompany = o.InsuranceCompany
                              }).ToList()
    };

  }
  /// <summary>
  /// The full update event has the same fields as the create event, again without Id.
  /// </summary>
  public static ReservationUpdateEto ToUpdateReservationEto(this ReservationEntity input)
  {
    return new ReservationUpdateEto()
    {
      ReservationDate = input.ReservationDate,
      Files = input.Files,
      RequestStatus = input.RequestStatus,
      ReservationServices = input.ReservationServicesCollection.Select(o =>
                              new ReservationServiceValueObjectDto()
                              {
                                PricePlanId = o.PricePlanId,
                                PricePlan = o.PricePlan,
                                ServiceId = o.ServiceId,
                                ServiceName = o.ServiceName,
                                InsuranceCompanyId = o.InsuranceCompanyId,
                                InsuranceCompany = o.InsuranceCompany
                              }).ToList()
    };

  }
  
  /// <summary>
  /// Each narrow event below pairs the entity Id with one changed field, here the reservation date.
  /// </summary>
  public static ReservationDateUpdateEto ToReservationDateUpdateEto(this ReservationEntity input)
  {
    return new ReservationDateUpdateEto()
    {
      Id = input.Id,
      ReservationDate = input.ReservationDate
    };

  }
  
  public static ReservationStatusUpdateEto ToReservationStatusUpdateEto(this ReservationEntity input)
  {
    return new ReservationStatusUpdateEto()
    {
      Id = input.Id,
      RequestStatus = input.RequestStatus
    };

  }
  
  public static ReservationFilesUpdateEto ToReservationFilesUpdateEto(this ReservationEntity input)
  {
    return new ReservationFilesUpdateEto()
    {
      Id = input.Id,
      Files =input.Files
    };

  }
  /// <summary>
  /// Sends the whole current service list with the Id, not only the lines that changed.
  /// </summary>
  public static ReservationServicesUpdateEto ToReservationServicesUpdateEto(this ReservationEntity input)
  {
    return new ReservationServicesUpdateEto()
    {
      Id = input.Id,
      ReservationServices = input.ReservationServicesCollection.Select(o =>
                              new ReservationServiceValueObjectDto()
                              {
                                PricePlanId = o.PricePlanId,
                                PricePlan = o.PricePlan,
                                ServiceId = o.ServiceId,
                                ServiceName = o.ServiceName,
                                InsuranceCompanyId = o.InsuranceCompanyId,
                                InsuranceCompany = o.InsuranceCompany
                              }).ToList()
    };

  }
  
}
