/*
 * Compares two product data blocks and returns ProductCompareResult entries, each pairing a
 * ProductDescribe_row with an OldValue taken from the left side and a NewValue from the right,
 * both as text. When a describe list is given, every described field is decoded from both sides by
 * GetValueFromByteArray, changed or not. Without one, the arrays are scanned for runs of differing
 * bytes, and each run, plus any bytes only the longer array has, is split into 8, 4, 2 and 1-byte
 * pieces described by generated rows. ReadDescribeFromFile builds describe lists from
 * comma-separated text files.
 */
using Garretor.Product.Entities;
using Garretor.Dispenser.ProductBackup;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Garretor.Product.Helper
{
    public static class ProductCompareHelper
    {
        /// <summary>
        /// Returns a new TT holding every non-null value of productView whose runtime type has a
        /// property that TT also has with the same name, exact type and a setter; other TT
        /// properties keep their defaults, and a null productView throws when GetType is called.
        /// </summary>
        public static TT ProductViewConverter<T, TT>(T productView)
            where TT : new()
        {
            TT result = new TT();

            var originalType = productView.GetType();
            var properties = originalType.GetProperties();

            foreach (var prop in properties)
            {
                var targetPropInfo = result.GetType().GetProperty(prop.Name, prop.PropertyType);
                var propValue = prop.GetValue(productView);
                // 如果属性存在，且值不为null，且属性可写
                if (targetPropInfo != null && propValue != null && targetPropInfo.CanWrite)
                {
                    // 设置属性值
                    targetPropInfo.SetValue(result, propValue);
                }
            }
            return result;
        }

        /// <summary>
        /// 比较配方数据
        /// </summary>
        /// <param name="left">左侧(当前)配方数据</param>
        /// <param name="right">右侧(历史)配方数据</param>
        /// <returns>比较结果列表</returns>
        public static List<ProductCompareResult> Compare(
            List<ProductDescribe_row> describes,
            Product_row left,
            Product_row right)
        {
            // A null or empty describe list switches to the difference scan, so only changed bytes
            // are reported instead of every field.
            if (describes == null || describes.Count == 0)
                return Compare(left, right);

            return CompareWithDescribe(describes, left, right);
        }

        /// <summary>
        /// 比较配方数据
        /// </summary>
        /// <param name="left">左侧(当前)配方数据</param>
        /// <param name="right">右侧(历史)配方数据</param>
        /// <returns>比较结果列表</returns>
        public static List<ProductCompareResult> Compare(
            List<ProductDescribe_row> describes,
            byte[] left,
            byte[] right)
        {
            // Same choice for raw arrays: without describes only differing bytes are listed.
            if (describes == null || describes.Count == 0)
                return Compare(left, right);

            return CompareWithDescribe(describes, left, right);
        }

        /// <summary>
        /// 比较配方数据
        /// </summary>
        /// <param name="left">左侧(当前)配方数据</param>
        /// <param name="right">右侧(历史)配方数据</param>
        /// <returns>比较结果列表</returns>
        static List<ProductCompareResult> Compare(
            Product_row left,
            Product_row right)
        {
            // The ProductID and ProductName entries always come first, even when equal; left and
            // right must be non-null, while a null Data is handled as length zero.
            List<ProductCompareResult> result =
                new List<ProductCompareResult>()
                {
                    new ProductCompareResult(){Item = new ProductDescribe_row(){FieldName="ProductID",Description="配方ID",Address=0f,Type="string"}, OldValue=left.ProductId,NewValue=right.ProductId},
                    new ProductCompareResult(){Item=new ProductDescribe_row(){FieldName="ProductName",Description="配方名称",Address=0f,Type="string" }, OldValue=left.Name,NewValue=right.Name }
                };

            // Data entries are added only when the arrays differ, so identical blocks give just
            // the two header entries.
            if (!IsArraySame(left.Data, right.Data))
            {
                DescribeArray(left.Data, right.Data, result, "Data");
            }

            return result;
        }

        /// <summary>
        /// 比较配方数据
        /// </summary>
        /// <param name="left">左侧(当前)配方数据</param>
        /// <param name="right">右侧(历史)配方数据</param>
        /// <returns>比较结果列表</returns>
        static List<ProductCompareResult> Compare(
            byte[] left,
            byte[] right)
        {
            List<ProductCompareResult> result =
                new List<ProductCompareResult>();

            // Identical arrays, or both null, give an empty list.
            if (!IsArraySame(left, right))
            {
                DescribeArray(left, right, result, "byte");
            }

            return result;
        }

        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="leftArray">配方数据</param>
        /// <param name="rightArray">配方数据</param>
        /// <param name="result">比较结果</param>
        static void DescribeArray(
            byte[] leftArray,
            byte[] rightArray,
            List<ProductCompareResult> result,
            string fieldName)
        {
            // A null array counts as length 0, so against null every byte of the other array
            // becomes trailing data described by AddLastResult.
            int leftLen = leftArray == null ? 0 : leftArray.Length;
            int rightLen = rightArray == null ? 0 : rightArray.Length;
            //找到相同的长度
            int maxLen = leftLen < rightLen ? leftLen : rightLen;

            // Only the first maxLen bytes, which both arrays have, are compared here.
            for (int i = 0; i < maxLen; i++)
            {
                if (leftArray[i] != rightArray[i])
                {
                    // From the first differing byte, areadyLen moves to the next equal byte or to
                    // maxLen, which marks the end of the differing run.
                    int areadyLen = i + 1;//已走过的字符
                    for (; areadyLen < maxLen; areadyLen++)
                    {
                        if (leftArray[areadyLen] == rightArray[areadyLen]) { break; }
                    }
                    //确定不相同数据的长度
                    int dtLenL = areadyLen - i;
                    // The run is cut greedily into 8, 4, 2 and 1-byte pieces from its start.
                    // Example: bytes 3 to 8 differ and byte 9 matches, so the run is 6 long,
                    // giving an L piece at 3 and an S piece at 7; i ends at 9, and the loop's own
                    // i++ then skips byte 9, which is known to match.
                    while (dtLenL > 0)
                    {
                        if (dtLenL >= 8)//LONG
                        {
                            // The type codes Lng, L, S and BYTE become lng, l, s and byte in
                            // GetValueFromByteArray, which reads them as long, int, short and
                            // byte.
                            AddResult(result, leftArray, rightArray, fieldName, i, "Lng");
                            dtLenL -= 8;
                            i += 8;
                            continue;
                        }
                        if (dtLenL >= 4)//INT
                        {
                            AddResult(result, leftArray, rightArray, fieldName, i, "L");
                            dtLenL -= 4;
                            i += 4;
                            continue;
                        }
                        if (dtLenL >= 2)//SHORT
                        {
                            AddResult(result, leftArray, rightArray, fieldName, i, "S");
                            dtLenL -= 2;
                            i += 2;
                            continue;
                        }
                        if (dtLenL >= 1)//BYTE
                        {
                            AddResult(result, leftArray, rightArray, fieldName, i, "BYTE");
                            dtLenL--;
                            i++;
                            continue;
                        }
                    }
                }
            }
            //长度不同时，描述多出的数据
            if (leftLen < rightLen)
            {
                // Bytes past the shorter length are described from that length; the shorter side
                // decodes to an empty string there, since its read falls outside the array or the
                // array is null.
                int dtLenL = rightLen - leftLen;
                AddLastResult(leftArray, rightArray, result, fieldName, leftLen, dtLenL);
            }
            else if (leftLen > rightLen)
            {
                int dtLenL = leftLen - rightLen;
                AddLastResult(leftArray, rightArray, result, fieldName, rightLen, dtLenL);
            }
        }

        /// <summary>
        /// Describes the trailing bytes that only the longer array has.
        /// </summary>
        static void AddLastResult(
            byte[] leftArray,
            byte[] rightArray,
            List<ProductCompareResult> result,
            string fieldName,
            int startAddr,
            int length)
        {
            // Lengths 1 to 8 are split like a run: 7 becomes L at startAddr, S at +4 and BYTE at
            // +6. Longer tails give one entry typed like 12Bytes, which matches no type in
            // GetValueFromByteArray, so the longer array shows N/A and the shorter an empty
            // string. Length is never 0, as both callers pass a nonzero difference.
            switch (length)
            {
                case 8:
                    AddResult(result, leftArray, rightArray, fieldName, startAddr, "Lng");
                    break;
                case 7:
                    AddResult(result, leftArray, rightArray, fieldName, startAddr, "L");
                    AddResult(result, leftArray, rightArray, fieldName, startAddr + 4, "S");
                    AddResult(result, leftArray, rightArray, fieldName, startAddr + 6, "BYTE");
                    break;
                case 6:
                    AddResult(result, leftArray, rightArray, fieldName, startAddr, "L");
                    AddResult(result, leftArray, rightArray, fieldName, startAddr + 4, "S");
                    break;
                case 5:
                    AddResult(result, leftArray, rightArray, fieldName, startAddr, "L");
                    AddResult(result, leftArray, rightArray, fieldName, startAddr + 4, "BYTE");
                    break;
                case 4:
                    AddResult(result, leftArray, rightArray, fieldName, startAddr, "L");
                    break;
                case 3:
                    AddResult(result, leftArray, rightArray, fieldName, startAddr, "S");
                    AddResult(result, leftArray, rightArray, fieldName, startAddr + 2, "BYTE");
                    break;
                case 2:
                    AddResult(result, leftArray, rightArray, fieldName, startAddr, "S");
                    break;
                case 1:
                    AddResult(result, leftArray, rightArray, fieldName, startAddr, "BYTE");
                    break;
                default:
                    AddResult(result, leftArray, rightArray, fieldName, startAddr, $"{length}Bytes");
                    break;
            }
        }

        static void AddResult(
            List<ProductCompareResult> result,
            byte[] leftArray, 
            byte[] rightArray, 
            string fieldName,
            int startAddr, 
            string type)
        {
            // Generated rows take the integer start address as Address, so the bit part is 0, and
            // a Description such as Data_3 for fieldName Data at byte 3.
            ProductDescribe_row item = new ProductDescribe_row()
            {
                FieldName = fieldName ?? "",
                Description = $"{fieldName}_{startAddr}",
                Address = startAddr,
                Type = type
            };
            // OldValue comes from the left array and NewValue from the right one.
            result.Add(new ProductCompareResult()
            {
                Item = item,
                OldValue = GetValueFromByteArray(leftArray, item),
                NewValue = GetValueFromByteArray(rightArray, item)
            });
        }

        /// <summary>
        /// One entry per describe in list order, each reusing the describe object as Item. The
        /// trimmed FieldName is matched case-sensitively: ProductID and ProductName copy strings,
        /// Data decodes the field from both Data arrays, and any other name leaves OldValue and
        /// NewValue unset. Each FieldName must be non-null, since Trim is called on it.
        /// </summary>
        static List<ProductCompareResult> CompareWithDescribe(
            List<ProductDescribe_row> describes,
            Product_row left,
            Product_row right)
        {
            List<ProductCompareResult> result =
                 new List<ProductCompareResult>();
            for (int i = 0; i < describes.Count; i++)
            {
                ProductDescribe_row item = describes[i];
                ProductCompareResult compareItem = new ProductCompareResult()
                {
                    Item = item,
                };

                switch (item.FieldName.Trim())
                {
                    case "ProductID":
                        compareItem.OldValue = left.ProductId;
                        compareItem.NewValue = right.ProductId;
                        break;
                    case "ProductName":
                        compareItem.OldValue = left.Name;
                        compareItem.NewValue = right.Name;
                        break;
                    case "Data":
                        compareItem.OldValue = GetValueFromByteArray(left.Data, item);
                        compareItem.NewValue = GetValueFromByteArray(right.Data, item);
                        break;
                    default:
                        break;
                }

                result.Add(compareItem);

            }
            return result;
        }

        /// <summary>
        /// 获取已描述得数据
        /// </summary>
        static List<ProductCompareResult> CompareWithDescribe(
            List<ProductDescribe_row> describes,
            byte[] left,
            byte[] right)
        {
            // Every describe is decoded from both arrays whatever its FieldName, so unchanged
            // fields appear too.
            List<ProductCompareResult> result =
                new List<ProductCompareResult>();
            for (int i = 0; i < describes.Count; i++)
            {
                ProductDescribe_row item = describes[i];
                ProductCompareResult compareItem = new ProductCompareResult()
                {
                    Item = item,
                    OldValue = GetValueFromByteArray(left, item),
                    NewValue = GetValueFromByteArray(right, item)
                };
                result.Add(compareItem);
            }
            return result;
        }

        /// <summary>
        /// 获取字典数据
        /// </summary>
        /// <param name="data">字节数组</param>
        /// <param name="desribe">数组描述</param>
        /// <returns>字符串</returns>
        public static string GetValueFromByteArray(byte[] data, ProductDescribe_row desribe)
        {
            string result = "";

            // Null data gives an empty string for every type.
            if (data == null)
            {
                return result;
            }

            // The address is encoded as byte.bit, with the fraction read as hundredths. For
            // example 3.10 gives byte 3 and bit 10, which becomes byte 4, bit 2. The hundredths
            // are rounded, since a float holds 2.03 as a little less.
            float fAddr = desribe.Address;

            int iAddr = (int)fAddr;

            int bit = (int)Math.Round((fAddr - iAddr) * 100);

            iAddr += bit / 8;

            bit %= 8;

            // Type is lowercased before matching, so it must be non-null. An address whose bit
            // part stays nonzero after normalization is read only by bool; every other listed type
            // then returns an empty string.
            switch (desribe.Type.ToLower())
            {
                case "bool":
                    // Example: address 4.07 reads bit 7 of byte 4 with mask 0x80 and gives true
                    // when that bit is set.
                    if (iAddr < data.Length)
                    {
                        var d = data[iAddr];
                        byte t = (byte)(1 << bit);
                        if ((d & t) > 0) result = "true";
                        else result = "false";
                    }
                    break;
                case "byte":
                    if (iAddr < data.Length && bit == 0)
                    {
                        var d = data[iAddr];
                        result = d.ToString();
                    }
                    break;
                case "s":
                case "short":
                    // Multi-byte values are read with BitConverter in the platform's byte order
                    // and only when all their bytes lie inside the array; otherwise the result
                    // stays empty.
                    if (iAddr < data.Length && iAddr + 2 <= data.Length && bit == 0)
                    {
                        result = BitConverter.ToInt16(data, iAddr).ToString();
                    }
                    break;
                case "u":
                case "word":
                case "ushort":
                    if (iAddr < data.Length && iAddr + 2 <= data.Length && bit == 0)
                    {
                        result = BitConverter.ToUInt16(data, iAddr).ToString();
                    }
                    break;
                case "l":
                case "int":
                    if (iAddr < data.Length && iAddr + 4 <= data.Length && bit == 0)
                    {
                        result = BitConverter.ToInt32(data, iAddr).ToString();
                    }
                    break;
                case "d":
                case "dword":
                case "uint":
                    if (iAddr < data.Length && iAddr + 4 <= data.Length && bit == 0)
                    {
                        result = BitConverter.ToUInt32(data, iAddr).ToString();
                    }
                    break;
                case "lng":
                case "long":
                    if (iAddr < data.Length && iAddr + 8 <= data.Length && bit == 0)
                    {
                        result = BitConverter.ToInt64(data, iAddr).ToString();
                    }
                    break;
                case "ulng":
                case "lword":
                case "ulong":
                    if (iAddr < data.Length && iAddr + 8 <= data.Length && bit == 0)
                    {
                        result = BitConverter.ToUInt64(data, iAddr).ToString();
                    }
                    break;
                case "f":
                case "float":
                    if (iAddr < data.Length && iAddr + 4 <= data.Length && bit == 0)
                    {
                        // Float and double text uses the current culture's number format.
                        result = BitConverter.ToSingle(data, iAddr).ToString();
                    }
                    break;
                case "df":
                case "double":
                    if (iAddr < data.Length && iAddr + 8 <= data.Length && bit == 0)
                    {
                        result = BitConverter.ToDouble(data, iAddr).ToString();
                    }
                    break;
                case "char":
                    if (iAddr < data.Length && iAddr + 2 <= data.Length && bit == 0)
                    {
                        // char reads two bytes as one UTF-16 code unit.
                        result = BitConverter.ToChar(data, iAddr).ToString();
                    }
                    break;
                default:
                    // Unknown types, including string and the generated {n}Bytes types, give N/A
                    // when the address is inside the array and an empty string past its end.
                    if (iAddr < data.Length)
                    {
                        result = "N/A";
                    }
                    else
                    {
                        result = "";
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// 判断2个byte数组是不是相同（2个都为空时，返回true,1个为空，返回false）
        /// </summary>
        /// <param name="x">对比数组</param>
        /// <param name="y">对比数组</param>
        /// <returns>相同返回true,否则返回flase</returns>

        static bool IsArraySame(byte[] x, byte[] y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
                return true;

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;

            // Different lengths return false before the element-by-element SequenceEqual.
            if (x.Length != y.Length)
                return false;

            return x.SequenceEqual(y);
        }

        /// <summary>
        /// 从文件中读取数据
        /// </summary>
        /// <param name="filename">文件</param>
        /// <returns>配方数据描述列表</returns>
        public static List<ProductDescribe_view> ReadDescribeFromFile(string filename, List<string> errLines, int skipLines = 2, int columnCount = 5)
        {
            List<ProductDescribe_view> result = new List<ProductDescribe_view>();

            if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
            {
                //文件读取
                StreamReader sr = new StreamReader(
                    filename, System.Text.Encoding.UTF8);
                int count = 0;
                int id = 1;
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    // The first skipLines lines are skipped whatever they hold, empty ones
                    // included; later empty lines are ignored.
                    if (++count <= skipLines)//跳过首行数据
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(line))
                    {
                        continue;
                    }
                    try
                    {
                        // Columns are split on every comma with no quoting, and only the address
                        // has its single quotes trimmed; other fields keep their spaces.
                        string[] lineContents = line.Split(',');
                        switch (columnCount)
                        {
                            case 4:
                                // Four-column layout: column 0 is ignored, then address, type and
                                // description; FieldName stays null and an empty type means bool.
                                if (lineContents != null && lineContents.Length > 3)
                                {
                                    // Single quotes around the address are stripped. An empty
                                    // address becomes 0. The address is read with a dot as the
                                    // decimal point, and a failure sends the line to errLines.
                                    string addr = lineContents[1]?.Trim('\'');
                                    if (string.IsNullOrEmpty(addr)) { addr = "0"; }
                                    string type = lineContents[2];
                                    if (string.IsNullOrEmpty(type)) { type = "bool"; }
                                    result.Add(new ProductDescribe_view()
                                    {
                                        SN = id++,
                                        Address = float.Parse(addr, CultureInfo.InvariantCulture),
                                        Type = type,
                                        Description = lineContents[3],
                                    });
                                }
                                break;
                            case 5:
                                if (lineContents != null && lineContents.Length > 4)
                                {
                                    var fName = lineContents[1];
                                    string addr = lineContents[2]?.Trim('\'');
                                    if (string.IsNullOrEmpty(addr)) { addr = "0"; }
                                    string type = lineContents[3];
                                    if (string.IsNullOrEmpty(type))
                                    {
                                        // An empty type falls back on the field name: none gives
                                        // string, dt gives U (read as ushort), any other name
                                        // bool.
                                        if (string.IsNullOrEmpty(fName))
                                        {
                                            type = "string";
                                        }
                                        else
                                        {
                                            switch (fName.ToLower())
                                            {
                                                case "dt": type = "U"; break;
                                                case "hr": type = "bool"; break;
                                                default: type = "bool"; break;
                                            }
                                        }
                                    }
                                    result.Add(new ProductDescribe_view()
                                    {
                                        SN = id++,
                                        FieldName = fName,
                                        Address = float.Parse(addr, CultureInfo.InvariantCulture),
                                        Type = type,
                                        Description = lineContents[4],
                                    });
                                }
                                break;
                        }
                    }
                    catch
                    {
                        // A failed line is recorded and reading goes on with the next line.
                        errLines.Add(line);
                    }
                }
                sr.Close();
            }

            return result;
        }
    }
}
