using GALREVAN.Metadata.Business;
using GALREVAN.Metadata.ExcelFlowBusiness;
using GALREVAN.Metadata.ExportBusiness;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Tests;

/// <summary>
/// Joins the services as a host does: IConfiguration, the in-memory store, then the registration.
/// </summary>
public sealed class Host
{
    public IMetaFieldExportService MetaFieldExportService { get; }

    public IMetaClassImportExportService MetaClassImportExportService { get; }

    public IMetaClassService MetaClassService { get; }

    public string Folder { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    public Host()
    {
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["TokenProviderSettings:Issuer"] = "tests" })
            .Build();
        var services = new ServiceCollection()
            .AddSingleton<IConfiguration>(configuration)
            .AddSingleton<IMetaClassService, InMemoryMetaClassService>()
            .RegisterMetaFieldExcelFlowComponents(configuration);
        var scope = services.BuildServiceProvider().CreateScope();
        MetaFieldExportService = scope.ServiceProvider.GetRequiredService<IMetaFieldExportService>();
        MetaClassImportExportService = scope.ServiceProvider.GetRequiredService<IMetaClassImportExportService>();
        MetaClassService = scope.ServiceProvider.GetRequiredService<IMetaClassService>();
    }
}
