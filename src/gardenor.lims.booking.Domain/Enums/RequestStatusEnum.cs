/*
 * Pending is 0 and so the default value, Confirm is 1, Cancel is 2.
 */
namespace gardenor.lims.booking.Enums;

public enum RequestStatusEnum
{
    Pending,
    Confirm,
    Cancel
}
