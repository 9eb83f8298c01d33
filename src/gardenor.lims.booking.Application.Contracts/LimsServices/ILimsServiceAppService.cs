/*
 * CRUD contract for Lims services, whose list request takes, besides paging and sorting, an
 * optional name and an optional list of service ids.
 */
using gardenor.lims.booking.LimsService;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.booking.LimsServices;

public interface ILimsServiceAppService
    : ICrudAppService<LimsServiceDto, Guid, LimsServiceGetListDto, CreateLimsServiceDto, UpdateLimsServiceDto>
{
}

public class LimsServiceGetListDto : PagedAndSortedResultRequestDto
{
    public string? Name { get; set; }
    public List<Guid>? LimsServiceIds { get; set; }
}
