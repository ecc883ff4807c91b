using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.Entities.Metadata.Enums;
using GALREVAN.Metadata.Business;
using GALREVAN.Metadata.Entities;
using GALREVAN.Metadata.ExportBusiness;
using Newtonsoft.Json;
using Xunit;

namespace Tests;

public class JsonCsvTests
{
    private readonly Host _host = new Host();

    private readonly Guid _applicationId = Guid.NewGuid();

    private static MetaClass NewMetaClass(string code) => new MetaClass
    {
        Id = Guid.NewGuid(),
        Type = "Entity",
        Code = code,
        FriendlyName = $"Lớp {code}; \"quoted\"",
        Description = "Mô tả",
        MetadataProvider = "Sql",
        IsActive = true,
        Order = 3,
        MetaFields = new List<MetaField>
        {
            new MetaField { Id = Guid.NewGuid(), FieldName = "Customer", DisplayName = "Khách hàng", AllowNulls = true },
            new MetaField { Id = Guid.NewGuid(), ParentId = Guid.NewGuid(), FieldName = "Age", FieldType = MetafieldTypeEnum.Number },
        }
    };

    [Fact]
    public async Task ExportJsonMetaFields_WritesCamelCaseThatReadsBackTheSame()
    {
        var metaClass = NewMetaClass("C");
        await _host.MetaClassService.SaveAsync(_applicationId, metaClass);

        await _host.MetaFieldExportService.ExportJsonMetaFields(_applicationId, metaClass.Id, _host.Folder, "fields.json");

        var path = Path.Combine(_host.Folder, "fields.json");
        Assert.Equal(new[] { path }, Directory.GetFiles(_host.Folder));
        Assert.Contains("\"fieldName\": \"Customer\"", File.ReadAllText(path));
        var fields = await _host.MetaFieldExportService.ReadJsonMetaFields(path);
        Assert.Equal(JsonConvert.SerializeObject(metaClass.MetaFields), JsonConvert.SerializeObject(fields));
    }

    [Fact]
    public async Task JsonFields_ErrorPaths_ThrowArgumentException()
    {
        var unknown = await Assert.ThrowsAsync<ArgumentException>(() =>
            _host.MetaFieldExportService.ExportJsonMetaFields(_applicationId, Guid.NewGuid(), _host.Folder, "fields.json"));
        Assert.Equal("MetaClassNotFound", unknown.Message);

        var emptyPath = Path.Combine(_host.Folder, "empty.json");
        File.WriteAllText(emptyPath, "");
        var empty = await Assert.ThrowsAsync<ArgumentException>(() => _host.MetaFieldExportService.ReadJsonMetaFields(emptyPath));
        Assert.Equal("FileContentIsEmpty", empty.Message);

        var missing = await Assert.ThrowsAsync<ArgumentException>(() =>
            _host.MetaFieldExportService.ReadJsonMetaFields(Path.Combine(_host.Folder, "missing.json")));
        Assert.Equal("FileNotFound", missing.Message);
    }

    [Fact]
    public async Task ExportCsvMetaClass_ImportsBackWithTheSameValues()
    {
        var metaClass = NewMetaClass("C");
        await _host.MetaClassService.SaveAsync(_applicationId, metaClass);
        var otherApplicationId = Guid.NewGuid();

        await _host.MetaClassImportExportService.ExportCsvMetaClass(_applicationId, metaClass.Id, _host.Folder, "class.csv");
        await _host.MetaClassImportExportService.ImportCsvMetaClasses(otherApplicationId, Path.Combine(_host.Folder, "class.csv"));

        var imported = await _host.MetaClassService.FindByCodeAsync(otherApplicationId, "C");
        Assert.NotEqual(metaClass.Id, imported.Id);
        Assert.Equal(otherApplicationId, imported.ApplicationId);
        imported.Id = metaClass.Id;
        imported.ApplicationId = metaClass.ApplicationId;
        Assert.Equal(JsonConvert.SerializeObject(metaClass), JsonConvert.SerializeObject(imported));
    }

    [Fact]
    public async Task ExportCsvMetaClasses_WritesTheSelectedPageOnly()
    {
        foreach (var code in new[] { "A", "B", "C", "D", "E" })
        {
            await _host.MetaClassService.SaveAsync(_applicationId, NewMetaClass(code));
        }
        await _host.MetaClassService.SaveAsync(Guid.NewGuid(), NewMetaClass("X"));

        await _host.MetaClassImportExportService.ExportCsvMetaClasses(_applicationId,
            new MetaClassQueryModel { PageNumber = 2, PageSize = 2 }, _host.Folder, "page.csv");

        var service = (MetaClassImportExportService)_host.MetaClassImportExportService;
        Assert.Equal(new[] { "C", "D" }, service.ReadCsvFile(Path.Combine(_host.Folder, "page.csv")).Select(x => x.Code));
    }

    [Fact]
    public async Task ImportCsvMetaClasses_KeepsKnownIdsAndGivesNewCodesNewIds()
    {
        var known = NewMetaClass("K");
        await _host.MetaClassService.SaveAsync(_applicationId, known);
        var newId = Guid.NewGuid();
        var path = Path.Combine(_host.Folder, "import.csv");
        File.WriteAllLines(path, new[]
        {
            "Id;Type;Code;FriendlyName;Description;MetaFieldsJson;MetadataProvider;IsActive;IsDeleted;Order",
            $"{Guid.NewGuid()};Entity;K;Đã đổi;;;Sql;False;True;",
            $"{newId};Entity;N;Mới;;;Sql;True;;7",
        });

        await _host.MetaClassImportExportService.ImportCsvMetaClasses(_applicationId, path);

        var updated = await _host.MetaClassService.FindAsync(_applicationId, known.Id);
        Assert.Equal(("Đã đổi", false, true, (int?)null), (updated.FriendlyName, updated.IsActive, updated.IsDeleted, updated.Order));
        var added = await _host.MetaClassService.FindByCodeAsync(_applicationId, "N");
        Assert.NotEqual(newId, added.Id);
        Assert.NotEqual(Guid.Empty, added.Id);
        Assert.Equal(7, added.Order);
        var page = await _host.MetaClassService.GetAllAsync(_applicationId, new MetaClassQueryModel());
        Assert.Equal(new[] { "K", "N" }, page.Content.Select(x => x.Code));
    }
}
