/*
 * Supplies the messages written as cell comments during validation, and the eight header titles
 * that row 1 of an uploaded sheet must match. The titles are compared in order against columns 1
 * to 8 using exact string equality.
 */
using System.Collections.Generic;

namespace GALREVAN.Metadata.ExportBusiness.Constants
{
    public static class ValidateInfo
    {
        public const string CodeNotEmpty = "Thuộc tính không được để trống !!";

        public const string NameNodeEmpty = "Tên hiển thị không để trống !!";

        public const string ChildWithoutParentId = "Thuộc tính con phải có cha !!";

        public const string InvalidHeaderFormat = "Sai định dạng tiêu đề !!";

        public const string DontDuplicateFieldName = "Không lặp lại thuộc tính !!";

        public static List<string> HeaderOriginal = new List<string> {
            "THUỘC TÍNH CHA",
            "THUỘC TÍNH CON",
            "TÊN HIỂN THỊ",
            "KIỂU THUỘC TÍNH",
            "RỖNG",
            "TÌM KIẾM",
            "HIỂN THỊ",
            "CẬP NHẬT" };
    }
}
