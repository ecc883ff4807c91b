using ClosedXML.Excel;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.Entities.Metadata.Enums;
using GALREVAN.Metadata.Entities;
using GALREVAN.Metadata.ExportBusiness;
using GALREVAN.Metadata.ExportBusiness.Constants;
using GALREVAN.Metadata.ExportBusiness.Helper;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace Tests;

public class ExcelFlowTests
{
    private readonly Host _host = new Host();

    private string WriteSheet(IList<string> header, params string[][] rows)
    {
        var path = Path.Combine(_host.Folder, $"{Guid.NewGuid()}.xlsx");
        using var book = new XLWorkbook();
        var sheet = book.AddWorksheet("MetaFields");
        var lines = rows.Prepend(header.ToArray()).ToArray();
        for (int row = 0; row < lines.Length; row++)
            for (int column = 0; column < lines[row].Length; column++)
                if (lines[row][column] != "") sheet.Cell(row + 1, column + 1).Value = lines[row][column];
        book.SaveAs(path);
        return path;
    }

    private static IFormFile Upload(string path)
    {
        var bytes = File.ReadAllBytes(path);
        return new FormFile(new MemoryStream(bytes), 0, bytes.Length, "file", "fields.xlsx");
    }

    [Fact]
    public void Registration_ResolvesBothServices()
    {
        Assert.IsType<MetaFieldExportService>(_host.MetaFieldExportService);
        Assert.IsType<MetaClassImportExportService>(_host.MetaClassImportExportService);
    }

    [Fact]
    public async Task SaveToFile_FillsTheTemplateCopyAndDeletesIt()
    {
        var applicationId = Guid.NewGuid();
        var root = new MetaField { Id = Guid.NewGuid(), FieldName = "Customer", DisplayName = "Khách hàng", AllowNulls = true };
        var child = new MetaField { Id = Guid.NewGuid(), ParentId = root.Id, FieldName = "Email", DisplayName = "Thư", FieldType = MetafieldTypeEnum.Email, AllowSearch = true, AllowToModify = true };
        var metaClass = new MetaClass { Id = Guid.NewGuid(), Code = "C", MetaFields = new List<MetaField> { root, child } };
        await _host.MetaClassService.SaveAsync(applicationId, metaClass);
        var exportPath = Path.Combine(_host.Folder, "ExportFile.xlsx");

        var virtualPath = ExportExcelHelper.CreateFileVirtual(_host.Folder, ".xlsx");
        await _host.MetaFieldExportService.SaveToFile(applicationId, metaClass.Id, virtualPath, exportPath);

        Assert.False(File.Exists(virtualPath));
        using var book = new XLWorkbook(exportPath);
        var sheet = book.Worksheet(1);
        Assert.Equal(ValidateInfo.HeaderOriginal, Enumerable.Range(1, 8).Select(c => sheet.Cell(1, c).GetString()));
        Assert.Equal(new[] { "Customer", "", "Khách hàng", "Text", "1", "0", "0", "0" }, Enumerable.Range(1, 8).Select(c => sheet.Cell(2, c).GetString()));
        Assert.Equal(new[] { "Customer", "Email", "Thư", "Email", "0", "1", "0", "1" }, Enumerable.Range(1, 8).Select(c => sheet.Cell(3, c).GetString()));
        Assert.Equal(XLAlignmentHorizontalValues.Center, sheet.Cell(3, 8).Style.Alignment.Horizontal);
        Assert.Equal(XLBorderStyleValues.Thin, sheet.Cell(3, 8).Style.Border.BottomBorder);
        Assert.Equal(XLBorderStyleValues.None, sheet.Cell(4, 1).Style.Border.TopBorder);
    }

    [Fact]
    public async Task GetValidatedFile_CommentsEachWrongCellOnceAndDeletesTheUpload()
    {
        var header = ValidateInfo.HeaderOriginal.ToList();
        header[1] = "CON";
        var uploadPath = WriteSheet(header,
            new[] { "Customer", "", "Khách hàng" },
            new[] { "Customer", "Email", "" },
            new[] { "", "Age", "Tuổi" },
            new[] { "Customer", "", "Lặp" },
            new[] { "Order", "", "Đơn hàng" });
        var validatedPath = Path.Combine(_host.Folder, "ValidatedFile.xlsx");

        await _host.MetaFieldExportService.GetValidatedFile(uploadPath, validatedPath);
        Assert.False(File.Exists(uploadPath));
        // A second run over its own output replaces each comment rather than adding to it.
        File.Copy(validatedPath, uploadPath);
        await _host.MetaFieldExportService.GetValidatedFile(uploadPath, validatedPath);

        using var book = new XLWorkbook(validatedPath);
        var comments = book.Worksheet(1).CellsUsed(XLCellsUsedOptions.Comments).Where(cell => cell.HasComment)
            .ToDictionary(cell => cell.Address.ToString(), cell => cell.GetComment().Text);
        Assert.Equal(new Dictionary<string, string>
        {
            ["B1"] = ValidateInfo.InvalidHeaderFormat,
            ["C3"] = ValidateInfo.NameNodeEmpty,
            ["A4"] = ValidateInfo.CodeNotEmpty,
            ["B4"] = ValidateInfo.ChildWithoutParentId,
            ["A2"] = ValidateInfo.DontDuplicateFieldName,
            ["A5"] = ValidateInfo.DontDuplicateFieldName,
        }, comments);
    }

    [Fact]
    public async Task ExtractMetaFields_ReadsRootsChildrenTypesAndFlags()
    {
        var path = WriteSheet(ValidateInfo.HeaderOriginal,
            new[] { "Customer", "", "Khách hàng", "Number", "0", "1", "0", "1" },
            new[] { "Customer", "Email", "Thư", "Email", "1", "0", "1", "0" },
            new[] { "Order", "", "Đơn hàng", "guid" },
            new[] { "Order", "PlacedAt", "Ngày đặt", "DateTime" });

        var result = await _host.MetaFieldExportService.ExtractMetaFields(Upload(path));

        Assert.False(result.IsInvalid);
        Assert.Empty(Directory.GetFiles(MetaFieldFileInfo.ImportFolderPath, "Upload_*"));
        var fields = result.MetaFields;
        Assert.Equal(new[] { "Customer", "Email", "Order", "PlacedAt" }, fields.Select(f => f.FieldName));
        Assert.Equal(new Guid?[] { null, fields[0].Id, null, fields[2].Id }, fields.Select(f => f.ParentId));
        Assert.Equal(new[] { MetafieldTypeEnum.Number, MetafieldTypeEnum.Email, MetafieldTypeEnum.Text, MetafieldTypeEnum.DateTime }, fields.Select(f => f.FieldType));
        Assert.Equal(new[] { false, true, false, true }, new[] { fields[0].AllowNulls, fields[0].AllowSearch, fields[0].AllowToView, fields[0].AllowToModify });
        Assert.Equal(new[] { true, false, true, false }, new[] { fields[1].AllowNulls, fields[1].AllowSearch, fields[1].AllowToView, fields[1].AllowToModify });
        Assert.Equal("Ngày đặt", fields[3].DisplayName);
    }

    public static TheoryData<string, string[][]> InvalidSheets => new TheoryData<string, string[][]>
    {
        { "THUỘC TÍNH", new[] { new[] { "Customer", "", "Khách hàng" } } },
        { null, new[] { new[] { "Customer", "", "Khách hàng" }, new[] { "", "", "Tên" } } },
        { null, new[] { new[] { "Customer", "", "" } } },
        { null, new[] { new[] { "", "Email", "Thư" } } },
        { null, new[] { new[] { "Customer", "", "Khách hàng" }, new[] { "Customer", "", "Lặp" } } },
    };

    [Theory]
    [MemberData(nameof(InvalidSheets))]
    public async Task ExtractMetaFields_InvalidSheet_GivesNoFields(string firstHeader, string[][] rows)
    {
        var header = ValidateInfo.HeaderOriginal.ToList();
        header[0] = firstHeader ?? header[0];

        var result = await _host.MetaFieldExportService.ExtractMetaFields(Upload(WriteSheet(header, rows)));

        Assert.True(result.IsInvalid);
        Assert.Null(result.MetaFields);
    }
}
