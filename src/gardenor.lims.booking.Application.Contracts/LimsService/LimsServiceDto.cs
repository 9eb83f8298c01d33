/*
 * Read, create and update shapes for a Lims service, holding only its name; the read shape adds
 * the Guid Id.
 */
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.booking.LimsService;

public class LimsServiceDto : EntityDto<Guid>
{
    public string Name { get; set; }
}

public class CreateLimsServiceDto
{
    public string Name { get; set; }
}

public class UpdateLimsServiceDto
{
    public string Name { get; set; }
}
