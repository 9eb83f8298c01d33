/*
 * Defines AutoMapper maps between booking entities and DTOs for services, insurance companies and
 * insurance plans. It also defines select-list items that copy an entity's Name into Text.
 */
namespace gardenor.lims.booking;

using AutoMapper;
using gardenor.lims.booking.LimsService;
using gardenor.lims.booking.InsuranceCompany;
using gardenor.lims.booking.InsurancePlan;
using gardenor.lims.booking.PagedResultToSelectTwo;
using System;
using gardenor.lims.booking.InsuranceCompany.InsuranceCompanyPlans;


public class bookingApplicationAutoMapperProfile : Profile
{
    public bookingApplicationAutoMapperProfile()
    {
        //limsService
        CreateMap<LimsServiceEntity, LimsServiceDto>();
        CreateMap<CreateLimsServiceDto, LimsServiceEntity>();
        // ReverseMap also allows an entity to be mapped back into the update DTO.
        CreateMap<UpdateLimsServiceDto, LimsServiceEntity>().ReverseMap();
        CreateMap<LimsServiceEntity, SelectTwoDto<Guid>>()
            .ForMember(dest => dest.Text, src => src.MapFrom(src => src.Name));

        //insuranceCompany
        CreateMap<InsuranceCompanyEntity, InsuranceCompanyDto>();
        CreateMap<CreateInsuranceCompanyDto, InsuranceCompanyEntity>();
        CreateMap<UpdateInsuranceCompanyDto, InsuranceCompanyEntity>().ReverseMap();
        CreateMap<InsuranceCompanyEntity, SelectTwoDto<Guid>>()
           .ForMember(dest => dest.Text, src => src.MapFrom(src => src.Name));


        //insuranceCompanyPlan
        CreateMap<InsurancePlanEntity, InsurancePlanDto>();
        CreateMap<CreateInsurancePlanDto, InsurancePlanEntity>().ReverseMap();
        // Same entity-to-DTO pair as the plain map above. This map fills InsuranceCompanyName and
        // uses an empty string when the InsuranceCompany reference is null.
        CreateMap<InsurancePlanEntity, InsurancePlanDto>()
           .ForMember(dest => dest.InsuranceCompanyName, src => src.MapFrom(src => src.InsuranceCompany != null ? src.InsuranceCompany.Name : ""))
           .ReverseMap();
        CreateMap<UpdateInsurancePlanDto, InsurancePlanEntity>().ReverseMap();
        CreateMap<InsurancePlanEntity, SelectTwoDto<Guid>>()
        .ForMember(dest => dest.Text, src => src.MapFrom(src => src.Name));

        // Only the plan name needs an explicit member map because the member names differ;
        // same-named members map by convention.
        CreateMap<InsurancePlanEntity, InsuranceCompanyPlansDto>()
           .ForMember(dest => dest.PlanName, src => src.MapFrom(src => src.Name));

        CreateMap<InsurancePlanDto, InsuranceCompanyPlansDto>()
             .ForMember(dest => dest.PlanName, src => src.MapFrom(src => src.Name));

        // Wraps the single company id in a one-element array so that a query by one company fills
        // the multi-company filter. A null id becomes an array holding null, not an empty array.
        CreateMap<InsuranceCompanyPlansGetListDto, InsurancePlanGetListDto>()
            .ForMember(dest => dest.InsuranceCompanyIds, src => src.MapFrom(src => new Guid?[] { src.InsuranceCompanyId }));
    }
}
