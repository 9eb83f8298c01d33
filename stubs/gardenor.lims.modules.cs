// Stand-ins for the three other modules of the lab information system that booking uses and that
// are not part of this project: shared, filemanagement and adminpanel.
using FluentResults;
using gardenor.lims.adminpanel.Patient;
using gardenor.lims.filemanagement.Dto;
using Microsoft.Extensions.Configuration;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Content;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace gardenor.lims.shared
{
    public class sharedApplicationModule : AbpModule
    {
    }
}

namespace gardenor.lims.filemanagement
{
    public class filemanagementApplicationModule : AbpModule
    {
    }
}

namespace gardenor.lims.filemanagement.Dto
{
    public class UploadFileDto
    {
        public string FileName { get; set; }
        public string OriginalName { get; set; }
        public string ContentType { get; set; }
    }
}

namespace gardenor.lims.filemanagement.Files
{
    public class CreateUpdateFilesDto
    {
        public string FilePath { get; set; }
        public string OriginalName { get; set; }
        public string ContentType { get; set; }
    }

    public class FilesDto : EntityDto<Guid>
    {
        public string FilePath { get; set; }
        public string OriginalName { get; set; }
        public string ContentType { get; set; }
    }

    public interface IFilesAppService
    {
        Task<UploadFileDto> Upload(IRemoteStreamContent streamContent);
        Task<FilesDto> CreateAsync(CreateUpdateFilesDto input);
    }

    // Stores uploads in the folder named by FileManagement:UploadFolder.
    public class FilesAppService : IFilesAppService, ITransientDependency
    {
        private readonly IConfiguration _configuration;

        public FilesAppService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public async Task<UploadFileDto> Upload(IRemoteStreamContent streamContent)
        {
            var folder = _configuration["FileManagement:UploadFolder"] ?? "uploads";
            Directory.CreateDirectory(folder);
            var fileName = Guid.NewGuid().ToString("N") + Path.GetExtension(streamContent.FileName);
            await using (var file = File.Create(Path.Combine(folder, fileName)))
            {
                await streamContent.GetStream().CopyToAsync(file);
            }
            return new UploadFileDto { FileName = fileName, OriginalName = streamContent.FileName, ContentType = streamContent.ContentType };
        }

        public Task<FilesDto> CreateAsync(CreateUpdateFilesDto input)
        {
            return Task.FromResult(new FilesDto { Id = Guid.NewGuid(), FilePath = input.FilePath, OriginalName = input.OriginalName, ContentType = input.ContentType });
        }
    }
}

namespace gardenor.lims.adminpanel
{
    public class adminpanelApplicationModule : AbpModule
    {
    }
}

namespace gardenor.lims.adminpanel.Patient
{
    public class PatientDto : EntityDto<Guid>
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public AddressDto Address { get; set; }
    }

    public class AddressDto
    {
        public string CountryName { get; set; }
        public string StateName { get; set; }
        public string CityName { get; set; }
        public string RegionName { get; set; }
    }
}

namespace gardenor.lims.adminpanel.services
{
    public interface IPatientAppService
    {
        Task<Result<PatientDto>> GetAsync(Guid id);
    }

    // Finds the patient in the configuration section AdminPanel:Patients.
    public class PatientAppService : IPatientAppService, ITransientDependency
    {
        private readonly IConfiguration _configuration;

        public PatientAppService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public Task<Result<PatientDto>> GetAsync(Guid id)
        {
            var patient = _configuration.GetSection("AdminPanel:Patients").Get<List<PatientDto>>()?.FirstOrDefault(p => p.Id == id);
            return Task.FromResult(patient == null ? Result.Fail<PatientDto>($"There is no patient with id {id}") : Result.Ok(patient));
        }
    }
}
