/*
 * Provides create, read, update, delete and list operations for LIMS service entities on top of
 * ABP's CrudAppService, plus lookup lists for select widgets. Paged list requests go through
 * CreateFilteredQueryAsync, which narrows the base query by name and by id set. Both lookup
 * methods map entities to SelectTwoDto<Guid> through ObjectMapper.
 */
using gardenor.lims.booking.LimsService;
using gardenor.lims.booking.LimsServices;
using gardenor.lims.booking.PagedResultToSelectTwo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Linq;

namespace gardenor.lims.booking.LimsService;

public class LimsServiceAppService: CrudAppService<
        LimsServiceEntity, //The Service entity
        LimsServiceDto, //Used to show Service
        Guid, //Primary key of the Service entity
        LimsServiceGetListDto, //Used for or paging/sorting
        CreateLimsServiceDto, //Used to create Service
        UpdateLimsServiceDto>,
        ILimsServiceAppService
{
    public LimsServiceAppService(IRepository<LimsServiceEntity, Guid> repository)
        : base(repository)
    {
    }

    protected override async Task<IQueryable<LimsServiceEntity>> CreateFilteredQueryAsync(LimsServiceGetListDto input)
    {
        // Each WhereIf applies only when its condition holds, so a blank Name or a null or empty
        // id list leaves the query unfiltered; the name match ignores case and outer spaces, so "
        // LAB " matches "Microlab".
        return (await base.CreateFilteredQueryAsync(input).ConfigureAwait(false))
            .WhereIf(!string.IsNullOrWhiteSpace(input.Name), x => x.Name.ToLower().Trim().Contains(input.Name.ToLower().Trim()))
            .WhereIf(input.LimsServiceIds != null && input.LimsServiceIds.Any(), x => input.LimsServiceIds.Contains(x.Id));
    }

    public async Task<PagedResultSelectDto<SelectTwoDto<Guid>>> GetLimsServiceListForAutoCompleteAsync(string term)
    {
        // Uses the same name matching as the list filter, and a blank term returns every entity.
        var query = (await Repository.GetQueryableAsync().ConfigureAwait(false))
            .WhereIf(!string.IsNullOrWhiteSpace(term), x => x.Name.ToLower().Trim().Contains(term.ToLower().Trim()));


        var result = await AsyncExecuter.ToListAsync(query).ConfigureAwait(false);
        var resultMapped = ObjectMapper.Map<List<LimsServiceEntity>, List<SelectTwoDto<Guid>>>(result);

        // All matches are loaded without paging, so the count always equals the number of items
        // returned.
        return new PagedResultSelectDto<SelectTwoDto<Guid>>(result.Count, resultMapped);
    }

    /// <summary>
    ///  Get all LimsService list
    /// </summary>
    /// <returns></returns>
    public async Task<List<SelectTwoDto<Guid>>> GetLimsServiceSelectTwoListAsync()
    {
        // Loads every entity without filtering or paging.
        var limsServices = await Repository.GetListAsync().ConfigureAwait(false);

        var result = ObjectMapper.Map<List<LimsServiceEntity>, List<SelectTwoDto<Guid>>>(limsServices);

        return result;
    }
}
