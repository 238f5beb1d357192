/*
 * Unit tests that pin down how ProductCompareHelper reads description files and turns two recipes
 * or byte arrays into typed comparison items. They also cover the text diff, the ProductInfo round
 * trip and the view converter. Each comparison test flattens its results through Lines so a whole
 * result list is checked in one assertion. Files go to a temporary path and are deleted in
 * finally, so a failed assertion leaves none behind.
 */
using Garretor.Dispenser.ProductBackup;
using Garretor.Product.Entities;
using Garretor.Product.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Garretor.Product.Tests
{
    public class CompareTests
    {
        /// <summary>
        /// Address is a float, so 3.10 prints as 3.1 in these strings.
        /// </summary>
        private static string[] Lines(List<ProductCompareResult> results)
        {
            return results.Select(r => $"{r.Item.Type}@{r.Item.Address}:{r.OldValue}>{r.NewValue}").ToArray();
        }

        [Fact]
        public void ReadDescribeFromFile_ReadsFiveAndFourColumns()
        {
            var file = Path.GetTempFileName();
            try
            {
                // The expected results show the header and blank line skipped without error. An
                // empty Type is inferred: the fractional address gives bool, field dt gives U, and
                // no field with no address gives string at 0. Quotes around an address are
                // dropped, and the row with the unparsable address x goes to errLines instead of
                // the result.
                File.WriteAllLines(file, new[] { "SN,FieldName,Address,Type,Description", "", "1,Data,'2.03',,Valve", "2,dt,4,,Timer", "3,,,,Name", "4,Data,x,byte,Broken" });
                var errLines = new List<string>();
                var five = ProductCompareHelper.ReadDescribeFromFile(file, errLines);

                Assert.Equal(new[] { "bool@2.03", "U@4", "string@0" }, five.Select(d => $"{d.Type}@{d.Address}"));
                Assert.Equal(new[] { 1, 2, 3 }, five.Select(d => d.SN));
                Assert.Equal(new[] { "4,Data,x,byte,Broken" }, errLines);

                File.WriteAllLines(file, new[] { "header", "1,1.02,,Lamp", "2,3,l,Speed" });
                // The four-column lines have no field name, and a given Type such as l is kept as
                // written; errLines is reused here and not checked again.
                var four = ProductCompareHelper.ReadDescribeFromFile(file, errLines, 1, 4);

                Assert.Equal(new[] { "bool@1.02:Lamp", "l@3:Speed" }, four.Select(d => $"{d.Type}@{d.Address}:{d.Description}"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Compare_RowsWithAndWithoutDescriptions()
        {
            // Without descriptions, ProductId and Name are compared as strings and Data byte by
            // byte. Only byte 0 differs (1 to 2), so it gives the single BYTE item, and the equal
            // ProductId is still listed with IsSame true.
            var left = new Product_row { ProductId = "P-1", Name = "Old", Data = new byte[] { 1, 0, 0, 0 } };
            var right = new Product_row { ProductId = "P-1", Name = "New", Data = new byte[] { 2, 0, 0, 0 } };
            var describes = new List<ProductDescribe_row>
            {
                new ProductDescribe_row { FieldName = "ProductName", Type = "string" },
                new ProductDescribe_row { FieldName = " Data ", Address = 0, Type = "L" },
                new ProductDescribe_row { FieldName = "Other", Type = "byte" },
            };

            var guessed = ProductCompareHelper.Compare(null, left, right);
            var described = ProductCompareHelper.Compare(describes, left, right);

            Assert.Equal(new[] { "string@0:P-1>P-1", "string@0:Old>New", "BYTE@0:1>2" }, Lines(guessed));
            Assert.Equal(new[] { true, false, false }, guessed.Select(r => r.IsSame));
            // With descriptions only the listed items appear: ProductName takes the Name values,
            // the padded Data still matches Data and reads 1>2 as L at 0, and the unknown field
            // Other gives empty values on both sides.
            Assert.Equal(new[] { "string@0:Old>New", "L@0:1>2", "byte@0:>" }, Lines(described));
        }

        [Fact]
        public void Compare_BytesSplitsADifferingRunIntoChunks()
        {
            var left = new byte[16];
            // Bytes 0 to 14 differ, a run of 15, split into 8, 4, 2 and 1 bytes: Lng at 0 (eight
            // 0x01 bytes, 72340172838076673), L at 8 (16843009), S at 12 (257) and BYTE at 14.
            // Byte 15 is equal and gives nothing.
            var right = Enumerable.Repeat((byte)1, 15).Concat(new byte[1]).ToArray();

            Assert.Equal(new[] { "Lng@0:0>72340172838076673", "L@8:0>16843009", "S@12:0>257", "BYTE@14:0>1" },
                Lines(ProductCompareHelper.Compare(null, left, right)));
            // Equal arrays with an empty description list give no items at all.
            Assert.Empty(ProductCompareHelper.Compare(new List<ProductDescribe_row>(), left, (byte[])left.Clone()));
        }

        [Theory]
        [InlineData(3, "S@2:>257|BYTE@4:>1")]
        [InlineData(8, "Lng@2:>72340172838076673")]
        [InlineData(9, "9Bytes@2:>N/A")]
        public void Compare_DescribesTheBytesOnlyTheLongerArrayHas(int extra, string expected)
        {
            // The first two bytes of right are zero and the rest are 1, so the differing run
            // starts at 2 with no old value. Three bytes split into S and BYTE, eight fit one Lng,
            // and nine, longer than any type, become one 9Bytes item valued N/A.
            var right = new byte[2].Concat(Enumerable.Repeat((byte)1, extra)).ToArray();

            Assert.Equal(expected.Split('|'), Lines(ProductCompareHelper.Compare(null, new byte[2], right)));
        }

        [Fact]
        public void Compare_ReadsBoolsAtBitAddressesInHundredths()
        {
            // The hundredths of an address are a bit number counted from that byte. 2.03 is bit 3
            // of byte 2, set by 1 << 3, and 2.02 is the clear bit 2. 3.10 is bit 10 from byte 3,
            // landing on bit 2 of byte 4, so it reads true. 4.01 is the clear bit 1 of byte 4.
            var describes = new List<ProductDescribe_row>
            {
                new ProductDescribe_row { Address = 2.03f, Type = "bool" },
                new ProductDescribe_row { Address = 2.02f, Type = "bool" },
                new ProductDescribe_row { Address = 3.10f, Type = "bool" },
                new ProductDescribe_row { Address = 4.01f, Type = "bool" },
            };
            var left = new byte[5];
            var right = new byte[] { 0, 0, 1 << 3, 0, 1 << 2 };

            Assert.Equal(new[] { "bool@2.03:false>true", "bool@2.02:false>false", "bool@3.1:false>true", "bool@4.01:false>false" },
                Lines(ProductCompareHelper.Compare(describes, left, right)));
        }

        [Fact]
        public void GetValueFromByteArray_GivesEmptyOrNAWhereThereIsNoValue()
        {
            var data = new byte[] { 1, 2, 3, 4 };

            // Empty means no value: null data, an int at 1 with only three bytes left, or a byte
            // given a bit address. N/A marks an unknown type where bytes remain, but the same type
            // past the end gives empty, so the end is checked first.
            Assert.Equal("", ProductCompareHelper.GetValueFromByteArray(null, new ProductDescribe_row { Type = "byte" }));
            Assert.Equal("", ProductCompareHelper.GetValueFromByteArray(data, new ProductDescribe_row { Address = 1, Type = "int" }));
            Assert.Equal("", ProductCompareHelper.GetValueFromByteArray(data, new ProductDescribe_row { Address = 1.01f, Type = "byte" }));
            Assert.Equal("N/A", ProductCompareHelper.GetValueFromByteArray(data, new ProductDescribe_row { Address = 3, Type = "color" }));
            Assert.Equal("", ProductCompareHelper.GetValueFromByteArray(data, new ProductDescribe_row { Address = 4, Type = "color" }));
        }

        [Fact]
        public void TextCompare_PairsTheChangedLinesSideBySide()
        {
            // Only the second line differs, so it is paired across the two sides and marked
            // Modified, while the first stays Unchanged.
            var model = TextCompareHelper.Compare("speed=1\ntemp=20\n", "speed=1\ntemp=25\n");

            Assert.Equal("temp=20", model.OldText.Lines[1].Text);
            Assert.Equal("temp=25", model.NewText.Lines[1].Text);
            Assert.Equal(DiffPlex.DiffBuilder.Model.ChangeType.Modified, model.NewText.Lines[1].Type);
            Assert.Equal(DiffPlex.DiffBuilder.Model.ChangeType.Unchanged, model.NewText.Lines[0].Type);
        }

        [Fact]
        public void ProductInfo_EditsARecipeAndKeepsWhatItLacks()
        {
            // The info built from the row carries its Id 8; writing it back sets the edited Name
            // and leaves State and Data as they were.
            var row = new Product_row(8) { Name = "Glue", State = 1, Data = new byte[] { 1 } };
            var info = new ProductInfo(row) { Name = "Glue 2" };

            info.ToProduct_row(row);

            Assert.Equal(8, info.Id);
            Assert.Equal("Glue 2", row.Name);
            Assert.Equal(1, row.State);
            Assert.Equal(new byte[] { 1 }, row.Data);
        }

        [Fact]
        public void ProductViewConverter_CopiesNonNullValues()
        {
            // Description is never set on the row and is expected to stay null on the view.
            var view = ProductCompareHelper.ProductViewConverter<ProductDescribe_row, ProductDescribe_view>(
                new ProductDescribe_row { FieldName = "Data", Address = 1.02f, Type = "bool" });

            Assert.Equal("Data", view.FieldName);
            Assert.Equal(1.02f, view.Address);
            Assert.Equal("bool", view.Type);
            Assert.Null(view.Description);
        }
    }
}
