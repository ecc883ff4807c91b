/*
 * Registers the meta field Excel service and the meta class CSV service for dependency injection,
 * each scoped per request. It first binds the TokenProviderSettings configuration section into a
 * singleton and registers the Syncfusion license used by the workbook code. It returns the same
 * collection for chaining.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Framework.Common.Configs;
using GALREVAN.Metadata.ExportBusiness;
using Syncfusion.Licensing;

namespace GALREVAN.Metadata.ExcelFlowBusiness
{
    public static class ServiceCollectionExtension
    {
        public static IServiceCollection RegisterMetaFieldExcelFlowComponents(this IServiceCollection services, IConfiguration configuration)
        {
            var tokenProviderSettings = configuration.GetSection("TokenProviderSettings").Get<TokenProviderSettings>();
            services.AddSingleton<TokenProviderSettings>(tokenProviderSettings);
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            services.AddScoped<IMetaFieldExportService, MetaFieldExportService>();
            services.AddScoped<IMetaClassImportExportService, MetaClassImportExportService>();

            return services;
        }
    }
}
