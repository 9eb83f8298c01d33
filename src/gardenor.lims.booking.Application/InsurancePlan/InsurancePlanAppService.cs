/*
 * Serves insurance plans through the standard create, read, update and delete service, plus lookup
 * lists for select-style pickers. The autocomplete methods query the repository and map plan
 * entities to `SelectTwoDto` items. List queries go through the overridden filter, which can also
 * load each plan's insurance company. `GetInsuranceCompanyPlansAsync` rewrites client sort keys to
 * entity paths before reusing the base paging, then returns only id and plan name.
 */
using AutoMapper;
using gardenor.lims.booking.InsuranceCompany.InsuranceCompanyPlans;
using gardenor.lims.booking.PagedResultToSelectTwo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.booking.InsurancePlan
{
    public class InsurancePlanAppService
     : CrudAppService<
            InsurancePlanEntity,
            InsurancePlanDto,
            Guid,
            InsurancePlanGetListDto,
            CreateInsurancePlanDto,
            UpdateInsurancePlanDto>,
        IInsurancePlanAppService

    {
        public InsurancePlanAppService(IRepository<InsurancePlanEntity, Guid> repository) : base(repository)
        {
        }

        /// <summary>
        /// Returns nothing unless both a non-empty company id and a non-blank term are given.
        /// Matching ignores case and surrounding spaces, so " gold " finds "Gold Plus". The total
        /// is the number of matches found, since no paging is applied.
        /// </summary>
        public async Task<PagedResultSelectDto<SelectTwoDto<Guid>>> GetInsuranceCompanyPlanListForAutoCompleteAsync(string term,Guid companyId)
        {
            var items = await AsyncExecuter.ToListAsync((await Repository.GetQueryableAsync().ConfigureAwait(false))
                        .Where(x => companyId != Guid.Empty && String.IsNullOrWhiteSpace(term) ==false
                        &&x.InsuranceCompanyId == companyId && companyId != Guid.Empty 
                        && x.Name.ToLower().Trim().Contains(term.ToLower().Trim())))
                        .ConfigureAwait(false);
            var itemDtos=ObjectMapper.Map<List<InsurancePlanEntity>, List<SelectTwoDto<Guid>>>(items);
            return new PagedResultSelectDto<SelectTwoDto<Guid>>(items.Count, itemDtos);
        }

        public async Task<PagedResultSelectDto<SelectTwoDto<Guid>>> GetInsurancePlanListForAutoCompleteAsync(string term)
        {
            // A blank term skips the filter, so every plan is returned.
            var items = await AsyncExecuter.ToListAsync((await Repository.GetQueryableAsync().ConfigureAwait(false))
                        .WhereIf(!String.IsNullOrWhiteSpace(term),x => x.Name.ToLower().Trim().Contains(term.ToLower().Trim())))
                        .ConfigureAwait(false);
            var itemDtos = ObjectMapper.Map<List<InsurancePlanEntity>, List<SelectTwoDto<Guid>>>(items);
            return new PagedResultSelectDto<SelectTwoDto<Guid>>(items.Count, itemDtos);
        }

        public async Task<List<SelectTwoDto<Guid>>> GetInsurancePlanSelectTwoListAsync()
        {
            // Loads the full table, with no filter or paging.
            var items = await Repository.GetListAsync().ConfigureAwait(false);
            return ObjectMapper.Map<List<InsurancePlanEntity>, List<SelectTwoDto<Guid>>>(items);
        }
        

        public async Task<UpdateInsurancePlanDto> GetUpdateInsurancePlanDtoAsync(Guid id)
        {
            var entity = await Repository.GetAsync(id).ConfigureAwait(false);
            return ObjectMapper.Map<InsurancePlanEntity, UpdateInsurancePlanDto>(entity);
        }

        protected override async Task<IQueryable<InsurancePlanEntity>> CreateFilteredQueryAsync(InsurancePlanGetListDto input)
        {
            // With details requested, the query includes the related insurance company. Otherwise
            // the base query is used.
            var queryable = input.WithDetails
                ? await Repository.WithDetailsAsync(x => x.InsuranceCompany).ConfigureAwait(false)
                : await base.CreateFilteredQueryAsync(input).ConfigureAwait(false);

            // Filters combine with AND. Null or empty id arrays and a blank name leave the query
            // unfiltered on that field.
            return queryable
                .WhereIf(input.InsurancePlanIds != null && input.InsurancePlanIds.Length > 0, x => input.InsurancePlanIds.Contains(x.Id))
                .WhereIf(input.InsuranceCompanyIds != null && input.InsuranceCompanyIds.Length > 0, x => input.InsuranceCompanyIds.Contains(x.InsuranceCompanyId))
                .WhereIf(!String.IsNullOrWhiteSpace(input.Name), x => x.Name.ToLower().Trim().Contains(input.Name.ToLower().Trim()));
        }
        /// <summary>
        /// Renames client sort keys to entity paths, ignoring case. For example,
        /// "insuranceCompanyName desc" becomes "InsuranceCompany.Name desc", and "planName asc"
        /// becomes "Name asc". Null or empty input is returned unchanged.
        /// </summary>
        private static string? NormalizeSorting(string? sorting)
        {
            if (sorting.IsNullOrEmpty()) return sorting;

            // Map InsuranceCompanyPlans sort keys to the underlying InsurancePlanEntity paths
            if (sorting.Contains("insuranceCompanyName", StringComparison.OrdinalIgnoreCase))
                sorting = sorting.Replace("insuranceCompanyName", "InsuranceCompany.Name", StringComparison.OrdinalIgnoreCase);

            if (sorting.Contains("planName", StringComparison.OrdinalIgnoreCase))
                return sorting.Replace("planName", "Name", StringComparison.OrdinalIgnoreCase);

            return sorting;
        }

        public async Task<PagedResultDto<InsuranceCompanyPlansDto>> GetInsuranceCompanyPlansAsync(InsuranceCompanyPlansGetListDto input)
        {
            // Sorting is set after mapping, so the renamed keys replace whatever sorting the
            // mapping copied.
            var planListInput = ObjectMapper.Map<InsuranceCompanyPlansGetListDto, InsurancePlanGetListDto>(input);
            planListInput.Sorting = NormalizeSorting(input.Sorting);
            // The base list applies `CreateFilteredQueryAsync`, then sorting and paging, so the
            // filters above also shape this page.
            var page = await base.GetListAsync(planListInput).ConfigureAwait(false);

            // The total counts all filtered rows, while only the current page's items are
            // projected.
            return new PagedResultDto<InsuranceCompanyPlansDto>(
                page.TotalCount,
                page.Items.Select(x => new InsuranceCompanyPlansDto
                {
                    Id = x.Id,
                    PlanName = x.Name,
                }).ToList()
            );
        }

    }
}
