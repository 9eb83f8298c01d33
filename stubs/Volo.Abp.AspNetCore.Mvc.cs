// Stand-in for ABP's Volo.Abp.AspNetCore.Mvc package, which is not served here: its auto API
// controllers. Every public method of the app services in the assemblies named in
// AbpAspNetCoreMvcOptions becomes an endpoint by ABP's route conventions; arguments are validated by
// their FluentValidation validators, EntityNotFoundException answers 404, and after an action
// succeeds the request's DbContext saves its changes (the unit of work).
using System.Reflection;
using System.Text.RegularExpressions;
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Volo.Abp.Application.Services;
using Volo.Abp.Content;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Modularity;

namespace Volo.Abp.AspNetCore.Mvc;

/// <summary>
/// ConventionalControllers is a plain list of assemblies here, unlike ABP, where it is an options
/// object whose Create method registers each assembly together with its own settings.
/// </summary>
public class AbpAspNetCoreMvcOptions
{
    public List<Assembly> ConventionalControllers { get; } = new();
}

public class AbpAspNetCoreMvcModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var options = context.Services.ExecutePreConfiguredActions<AbpAspNetCoreMvcOptions>();
        context.Services
            .AddControllers(mvc =>
            {
                mvc.Conventions.Add(new AbpServiceConvention());
                mvc.Filters.Add<AbpActionFilter>();
            })
            .ConfigureApplicationPartManager(parts =>
            {
                options.ConventionalControllers.ForEach(assembly => parts.ApplicationParts.Add(new AssemblyPart(assembly)));
                parts.FeatureProviders.Add(new AbpAppServiceControllerFeatureProvider());
            });
        context.Services.Replace(ServiceDescriptor.Transient<IControllerActivator, AbpAppServiceControllerActivator>());
    }
}

public class AbpAppServiceControllerFeatureProvider : ControllerFeatureProvider
{
    protected override bool IsController(TypeInfo typeInfo)
    {
        return typeof(IApplicationService).IsAssignableFrom(typeInfo) && typeInfo.IsPublic && !typeInfo.IsAbstract && !typeInfo.IsGenericType;
    }
}

// App services come from the container; the lazy service provider is set as ABP's property injection would.
public class AbpAppServiceControllerActivator : IControllerActivator
{
    public object Create(ControllerContext context)
    {
        var services = context.HttpContext.RequestServices;
        var controller = services.GetRequiredService(context.ActionDescriptor.ControllerTypeInfo);
        if (controller is ApplicationService applicationService)
        {
            applicationService.LazyServiceProvider = services.GetRequiredService<IAbpLazyServiceProvider>();
        }
        return controller;
    }

    public void Release(ControllerContext context, object controller)
    {
    }
}

public class AbpServiceConvention : IApplicationModelConvention
{
    private static readonly (string Prefix, string Verb)[] VerbPrefixes =
    {
        ("Get", "GET"), ("Create", "POST"), ("Add", "POST"), ("Insert", "POST"),
        ("Update", "PUT"), ("Put", "PUT"), ("Delete", "DELETE"), ("Remove", "DELETE")
    };

    public void Apply(ApplicationModel application)
    {
        foreach (var action in application.Controllers.SelectMany(controller => controller.Actions))
        {
            var name = action.ActionMethod.Name.RemovePostFix("Async");
            var (prefix, verb) = VerbPrefixes.FirstOrDefault(p => name.StartsWith(p.Prefix) && (name.Length == p.Prefix.Length || char.IsUpper(name[p.Prefix.Length])));
            verb ??= "POST";
            name = prefix == null ? name : name.Substring(prefix.Length);
            if (prefix == "Get" && name == "List")
            {
                name = "";
            }

            var template = "api/app/" + ToKebabCase(action.Controller.ControllerType.Name.RemovePostFix("AppService"))
                + (action.Parameters.Any(p => p.ParameterName == "id") ? "/{id}" : "")
                + (name.Length == 0 ? "" : "/" + ToKebabCase(name));
            action.Selectors.Clear();
            action.Selectors.Add(new SelectorModel
            {
                AttributeRouteModel = new AttributeRouteModel { Template = template },
                ActionConstraints = { new HttpMethodActionConstraint(new[] { verb }) }
            });

            foreach (var parameter in action.Parameters)
            {
                var type = parameter.ParameterType;
                parameter.BindingInfo = typeof(IEnumerable<IRemoteStreamContent>).IsAssignableFrom(type)
                    ? new BindingInfo { BindingSource = BindingSource.Form, BinderType = typeof(RemoteStreamContentListModelBinder) }
                    : new BindingInfo
                    {
                        BindingSource = parameter.ParameterName == "id" ? BindingSource.Path
                            : IsSimple(type) || verb is "GET" or "DELETE" ? BindingSource.Query
                            : BindingSource.Body
                    };
            }
        }
    }

    private static bool IsSimple(Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Guid) || type == typeof(DateTime) || type == typeof(decimal);
    }

    private static string ToKebabCase(string name)
    {
        return Regex.Replace(name, "(?<=[a-z0-9])([A-Z])", "-$1").ToLowerInvariant();
    }
}

// The files of a multipart form, as a list of IRemoteStreamContent.
public class RemoteStreamContentListModelBinder : IModelBinder
{
    public async Task BindModelAsync(ModelBindingContext bindingContext)
    {
        var form = await bindingContext.HttpContext.Request.ReadFormAsync();
        bindingContext.Result = ModelBindingResult.Success(form.Files
            .Select(file => (IRemoteStreamContent)new RemoteStreamContent(file.OpenReadStream(), file.FileName, file.ContentType))
            .ToList());
    }
}

public class AbpActionFilter : IAsyncActionFilter
{
    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        var services = context.HttpContext.RequestServices;
        var errors = new List<object>();
        // Only FluentValidation validators run here, whereas ABP also checks data annotation
        // attributes and IValidatableObject on each argument.
        foreach (var argument in context.ActionArguments.Values.Where(a => a != null))
        {
            if (services.GetService(typeof(IValidator<>).MakeGenericType(argument!.GetType())) is IValidator validator)
            {
                var result = await validator.ValidateAsync(new ValidationContext<object>(argument));
                errors.AddRange(result.Errors.Select(e => new { message = e.ErrorMessage, members = new[] { e.PropertyName } }));
            }
        }
        if (errors.Count > 0)
        {
            context.Result = new BadRequestObjectResult(new { error = new { message = "Your request is not valid!", validationErrors = errors } });
            return;
        }

        var executed = await next();
        // Only EntityNotFoundException becomes a response here, and any other exception stays
        // unhandled, unlike ABP, whose exception filter turns each exception into a JSON error
        // with a status code.
        if (executed.Exception is EntityNotFoundException notFound)
        {
            executed.Result = new NotFoundObjectResult(new { error = new { message = notFound.Message } });
            executed.ExceptionHandled = true;
        }
        else if (executed.Exception == null)
        {
            await (services.GetService<DbContext>()?.SaveChangesAsync() ?? Task.FromResult(0));
        }
    }
}
