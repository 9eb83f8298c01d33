/*
 * A Lims service entity with a Guid key and a name.
 */
using Volo.Abp.Domain.Entities;

namespace gardenor.lims.booking.LimsService;

public class LimsServiceEntity : Entity<Guid>
{
    public string Name { get; set; }
}
