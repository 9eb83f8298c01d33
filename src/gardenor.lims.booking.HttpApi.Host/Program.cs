/*
 * Registers the ABP module tree rooted at bookingHttpApiHostModule, initializes it once the app is
 * built, then serves controllers.
 */
using gardenor.lims.booking;

var builder = WebApplication.CreateBuilder(args);
var abpApplication = builder.Services.AddApplication<bookingHttpApiHostModule>();
var app = builder.Build();
abpApplication.Initialize(app.Services);
app.MapControllers();
app.Run();

public partial class Program
{
}
