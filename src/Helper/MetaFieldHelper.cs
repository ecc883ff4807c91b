/*
 * Converts between sheet rows and MetaField objects. Row 1 is the header, and each later row is
 * one field: parent name, child name, display name, type and four "0"/"1" flags in columns 1 to 8.
 * Reading builds each row with BuildMetaField, links child rows to the most recent top-level row,
 * and stops at the first invalid row. Writing lays fields out in the same columns, so an exported
 * sheet can be imported back.
 */
using Microsoft.AspNetCore.Http;
using GALREVAN.Framework.BackgroundProcesses.ImportExport;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.Entities.Metadata.Enums;
using GALREVAN.Metadata.ExportBusiness.Constants;
using GALREVAN.Metadata.Models;
using Syncfusion.XlsIO;
using System;
using System.Collections.Generic;

namespace GALREVAN.Metadata.ExportBusiness.Helper
{
    public static class MetaFieldHelper
    {
        /// <summary>
        /// A value in column 1 alone makes a top-level field, and values in columns 1 and 2
        /// together make a child named by column 2 under parentId. If column 1 is blank, Id stays
        /// Guid.Empty and FieldName stays empty, which the validators report. The flags start true
        /// and only the exact text "0" clears one.
        /// </summary>
        public static MetaField BuildMetaField(IRange range, Guid parentId, int i)
        {
            var metaField = DefualtMetaField();

            var fieldNameRoot = range[i, 1].Text;

            var fieldNameChild = range[i, 2].Text;

            var id = Guid.NewGuid();

            if (!string.IsNullOrEmpty(fieldNameRoot) && string.IsNullOrEmpty(fieldNameChild))
            {
                metaField.Id = id;
                metaField.FieldName = fieldNameRoot;
            }

            if (!string.IsNullOrEmpty(fieldNameRoot) && !string.IsNullOrEmpty(fieldNameChild))
            {
                metaField.Id = id;
                metaField.ParentId = parentId;
                metaField.FieldName = fieldNameChild;
            }

            if (!string.IsNullOrEmpty(range[i, 3].Text))
            {
                metaField.DisplayName = range[i, 3].Text;
            }

            if (range[i, 4].Text != null)
            {
                metaField.FieldType = range[i, 4].Text.ToMetafieldTypeEnum();
            }

            if (range[i, 5].Text != null && range[i, 5].Text == "0")
            {
                metaField.AllowNulls = false;
            }

            if (range[i, 6].Text != null && range[i, 6].Text == "0")
            {
                metaField.AllowSearch = false;
            }

            if (range[i, 7].Text != null && range[i, 7].Text == "0")
            {
                metaField.AllowToView = false;
            }

            if (range[i, 8].Text != null && range[i, 8].Text == "0")
            {
                metaField.AllowToModify = false;
            }

            return metaField;
        }

        public static MetaFieldValidationResponseModel BuildMetaFieldsAndValidate(ExcelFileHandler handler)
        {
            var worksheet = handler.GetWorksheet(0);

            var model = new MetaFieldValidationResponseModel();

            if (!MetaFieldValidateHelper.IsHeaderFormat(worksheet.Range, ValidateInfo.HeaderOriginal))
            {
                model.IsInvalid = true;
                return model;
            }

            var rowCount = worksheet.Range.LastRow;

            var metaFields = new List<MetaField>();

            // This fresh Guid only serves rows before the first top-level row. Each top-level row
            // replaces it with its own Id, so the child rows after it point to that row. For
            // example, rows "A|", "A|b", "C|" give b.ParentId = A.Id, and C starts a new group;
            // the parent name in a child's column 1 is not compared.
            var parentId = Guid.NewGuid();

            // LastRow includes the header, so LastRow - 1 data rows are read, at sheet rows 2 to
            // LastRow.
            for (int i = 0; i < rowCount - 1; i++)
            {
                var metaField = BuildMetaField(worksheet.Range, parentId, i + 2);

                if (!metaField.ParentId.HasValue)
                {
                    parentId = metaField.Id;
                }

                if (MetaFieldValidateHelper.IsFieldsEmpty(metaField, i + 2))
                {
                    model.IsInvalid = true;
                    return model;
                }

                metaFields.Add(metaField);
            }

            if (MetaFieldValidateHelper.IsDuplicateFieldName(metaFields))
            {
                model.IsInvalid = true;
                return model;
            }
            model.MetaFields = metaFields;

            return model;
        }

        /// <summary>
        /// The defaults allow every permission, use the Text type and empty strings, and set a
        /// Guid.Empty Id with no parent. The empty Id stays in place when column 1 is blank.
        /// </summary>
        public static MetaField DefualtMetaField()
        {
            var metaField = new MetaField()
            {
                AllowNulls = true,
                AllowSearch = true,
                AllowToModify = true,
                AllowToView = true,
                DefaultValue = string.Empty,
                FieldSelectionValues = null,
                FieldType = MetafieldTypeEnum.Text,
                FieldValueTexts = string.Empty,
                SortOrder = 0,
                FieldValues = string.Empty,
                DisplayName = string.Empty,
                FieldName = string.Empty,
                Id = Guid.Empty,
                ParentId = null
            };
            return metaField;
        }

        /// <summary>
        /// Each child must follow its parent in the list, because a child's column 1 repeats the
        /// name of the last top-level field seen. A child placed before any top-level field finds
        /// parentMetaField still null.
        /// </summary>
        public static void BuildWorksheet(ExcelFileHandler handler, List<MetaField> metaFields)
        {
            var worksheet = handler.GetWorksheet(0);

            MetaField parentMetaField = null;

            for (int i = 0; i < metaFields.Count; i++)
            {
                if (!metaFields[i].ParentId.HasValue)
                {
                    parentMetaField = metaFields[i];
                    worksheet.Range[i + 2, 1].Text = metaFields[i].FieldName;
                }
                else
                {
                    worksheet.Range[i + 2, 1].Text = parentMetaField.FieldName;
                    worksheet.Range[i + 2, 2].Text = metaFields[i].FieldName;
                }
                worksheet.Range[i + 2, 3].Text = metaFields[i].DisplayName;
                worksheet.Range[i + 2, 4].Text = metaFields[i].FieldType.MetafieldTypeEnumToString();
                worksheet.Range[i + 2, 5].Text = metaFields[i].AllowNulls.ConvertBoolToString();
                worksheet.Range[i + 2, 6].Text = metaFields[i].AllowSearch.ConvertBoolToString();
                worksheet.Range[i + 2, 7].Text = metaFields[i].AllowToView.ConvertBoolToString();
                worksheet.Range[i + 2, 8].Text = metaFields[i].AllowToModify.ConvertBoolToString();
            }

            var style = handler.CreateStyleTableRowCenter();
            // Styles the written block: 3 fields fill rows 2 to 4, so the range is A2:H4.
            worksheet.Range[$"A2:H{metaFields.Count + 1}"].CellStyle = style;
        }
    }
}
