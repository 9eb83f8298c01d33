/*
 * A dropdown entry pairing a typed Id with display text, and a PagedResultDto subtype whose only
 * member passes its constructor arguments to the base.
 */
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.booking.PagedResultToSelectTwo;

// An entry of a dropdown list.
public class SelectTwoDto<T>
{
    public T Id { get; set; }
    public string Text { get; set; }
}

public class PagedResultSelectDto<T> : PagedResultDto<T>
{
    public PagedResultSelectDto(long totalCount, IReadOnlyList<T> items)
        : base(totalCount, items)
    {
    }
}
