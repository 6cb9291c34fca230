/*
 * Checks three libraries: that mandant alias names resolve to one shared object, that EAN-13 codes
 * get their known check digit and width, and that the Excel export writes captions and values into
 * a workbook file.
 */
using BarcodeLibrary.Codes;
using ClosedXML.Excel;
using ExcelExport;
using SystemCard.Base.Classes;
using SystemCard.Base.Enumerations;
using Xunit;

namespace Tests;

public class BaseLibraryTests
{
    [Fact]
    public void AliasNamesAreOneMandantWithOneAcceptance()
    {
        // Same, not Equal: each alias pair must be one instance, while FenroLin and FenroLinFlexi
        // must differ.
        Assert.Same(MandantType.HeideCard, MandantType.PrinoLin);
        Assert.Same(MandantType.KitzAlps, MandantType.GardeVex);
        Assert.Equal("21379010", MandantType.PrinoLin.Acceptance);
        Assert.Equal("Heide-Golf-Card", MandantType.PrinoLin.Name);
        Assert.Equal("43636301", MandantType.GardeVex.Acceptance);
        Assert.Equal("KitzAlps", MandantType.GardeVex.Name);
        Assert.NotEqual(MandantType.FenroLin, MandantType.FenroLinFlexi);
    }

    [Theory]
    [InlineData("40", "06381", "33393", "1")]
    [InlineData("59", "01234", "12345", "7")]
    public void Ean13CheckDigitOfKnownCodes(string country, string manufacturer, string product, string check)
    {
        var code = new Ean13(country, manufacturer, product);
        // 4006381333931 weights its first twelve digits 1,3,1,3…, summing 89, so the check digit
        // is 10 - 9 = 1; 590123412345 sums to 83, giving 7. The 95 modules are 11 guard modules
        // plus twelve 7-module digits.
        Assert.Equal(check, code.ChecksumDigit);
        Assert.Equal(95, code.Modules.Length);
    }

    [Fact]
    public void ExportIsWrittenWithHeadersAndValues()
    {
        var rows = new List<Data>
        {
            new() { CardNumber = 32000001, DataType = "3", LastName = "Meyer", Price = 3700 },
            new() { CardNumber = 32000002, DataType = "V", LastName = "Kunz" }
        };
        var path = new Export().ExportGenericListToExcel(rows, ExportStyle.Default,
            new Dictionary<string, string> { { "CardNumber", "Karte" }, { "DataType", "SA" }, { "Price", "Preis" } });
        try
        {
            using var workbook = new XLWorkbook(path);
            var sheet = workbook.Worksheet(1);
            // Only captioned properties fill columns 1 to 3, in dictionary order, so LastName
            // takes none of them.
            Assert.Equal("Karte", sheet.Cell(1, 1).GetString());
            Assert.Equal("Preis", sheet.Cell(1, 3).GetString());
            Assert.Equal(32000001, sheet.Cell(2, 1).GetValue<int>());
            Assert.Equal("3", sheet.Cell(2, 2).GetString());
            Assert.Equal(3700, sheet.Cell(2, 3).GetValue<int>());
            // The second row sets no Price and must leave that cell empty.
            Assert.True(sheet.Cell(3, 3).IsEmpty());
        }
        finally
        {
            File.Delete(path);
        }
    }
}
