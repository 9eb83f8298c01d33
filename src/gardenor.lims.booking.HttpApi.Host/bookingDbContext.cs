/*
 * EF Core context for the four entity types. Reservation service items are mapped as owned rows of
 * their reservation, so they load and save with it rather than through a set of their own.
 */
using gardenor.lims.booking.InsuranceCompany;
using gardenor.lims.booking.InsurancePlan;
using gardenor.lims.booking.LimsService;
using gardenor.lims.booking.Reservation;
using Microsoft.EntityFrameworkCore;

namespace gardenor.lims.booking;

public class bookingDbContext : DbContext
{
    public bookingDbContext(DbContextOptions<bookingDbContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<LimsServiceEntity>();
        modelBuilder.Entity<InsuranceCompanyEntity>();
        modelBuilder.Entity<InsurancePlanEntity>();
        modelBuilder.Entity<ReservationEntity>().OwnsMany(x => x.ReservationServicesCollection, services =>
        {
            // The item's own id is the key and is stored exactly as given, never generated.
            services.HasKey(x => x.ServiceValueObjectId);
            services.Property(x => x.ServiceValueObjectId).ValueGeneratedNever();
        });
    }
}
