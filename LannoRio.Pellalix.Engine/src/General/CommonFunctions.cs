/*
 * Static helpers that convert images between Base64 text, byte arrays and `Image` objects, scale
 * an image to fit a box, and work out the text a report's text presenter shows.
 * `ResolveTextContents` picks the source from the presenter's `PropertyElement`. The source is one
 * of: static text; a value read from the query result through `ExtractValueFromQueryResult`;
 * captions of the filters applied in the query state; one field of the date picker filter item,
 * chosen by a token in `StaticText`; or a property of the report definition. Each branch starts
 * from an empty string, so a branch that finds nothing returns "". The image helpers keep no
 * shared state.
 */
namespace LannoRio.Pellalix.Engine.General
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using global::Pellalix.Common;
    using LannoRio.Pellalix.Engine.Query.State;
    using LannoRio.Pellalix.Engine.ReportDefinition.Presenters;
    using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;
    using LannoRio.Pellalix.Engine.ReportDefinition.ResultSections;
    using LannoRio.Pellalix.Engine.Result;

    public static class CommonFunctions
    {
        /// <summary>
        /// Accepts either bare Base64 or text with a prefix before the first comma, such as a data
        /// URL, and decodes it into a GDI+ image.
        /// </summary>
        public static Image Base64ToImage(string base64String)
        {
            // Convert Base64 String to byte[]
            int index = base64String.IndexOf(',');
            // Only a comma after position 0 counts, so "abc,QUJD" is cut to "QUJD", while a string
            // that starts with a comma is passed on unchanged.
            if (index > 0)
            {
                base64String = base64String.Substring(index + 1);
            }
            // Text that is not valid Base64 makes `Convert.FromBase64String` throw a
            // `FormatException` before any image is built.
            byte[] imageBytes = Convert.FromBase64String(base64String);
            MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);

            // Convert byte[] to Image
            ms.Write(imageBytes, 0, imageBytes.Length);
            // The stream is not disposed here, because an image read from a stream needs that
            // stream open for the image's whole lifetime. The `true` argument enables the colour
            // management data embedded in the image.
            return Image.FromStream(ms, true);
        }

        /// <summary>
        /// Returns bare Base64 with no data-URL prefix, in the format the caller passes in.
        /// `Base64ToImage` accepts this output directly, since it finds no comma to strip.
        /// </summary>
        public static string ImageToBase64(Image image, ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Convert Image to byte[]
                image.Save(ms, format);
                // `ToArray` copies only the bytes written by `Save`, not the stream's whole
                // internal buffer.
                byte[] imageBytes = ms.ToArray();

                // Convert byte[] to Base64 String
                return Convert.ToBase64String(imageBytes);
            }
        }

        /// <summary>
        /// Always encodes as JPEG, whatever the source format, so any transparency is lost and the
        /// pixels pass through lossy compression.
        /// </summary>
        public static byte[] imageToByteArray(Image imageIn)
        {
            var ms = new MemoryStream();
            imageIn.Save(ms, ImageFormat.Jpeg);
            return ms.ToArray();
        }

        /// <summary>
        /// Decodes any format GDI+ recognises. The stream stays open for the same reason as in
        /// `Base64ToImage`, and unreadable bytes make `FromStream` throw.
        /// </summary>
        public static Image byteArrayToImage(byte[] byteArrayIn)
        {
            var ms = new MemoryStream(byteArrayIn);
            return Image.FromStream(ms, true);
        }

        /// <summary>
        /// Returns a new bitmap that fits inside `maxWidth` by `maxHeight` and keeps the source's
        /// aspect ratio. Small images are enlarged as well, because the ratio can exceed 1.
        /// </summary>
        public static Image ScaleImage(Image image, int maxWidth, int maxHeight)
        {
            // Determine Aspect Ratio
            double ratioX = (double)maxWidth / image.Width;
            double ratioY = (double)maxHeight / image.Height;
            // The smaller ratio is the one that keeps both sides inside the box. For example, a
            // 400×200 image in a 100×100 box gives ratioX 0.25 and ratioY 0.5, so 0.25 is used and
            // the result is 100×50.
            double ratio = Math.Min(ratioX, ratioY);

            // New Width and Height
            int newWidth = (int)(image.Width * ratio);
            // The int casts truncate, so a side can come out one pixel short. If the result is 0,
            // for instance because a max is 0, the `Bitmap` constructor throws an
            // `ArgumentException`.
            int newHeight = (int)(image.Height * ratio);

            // Actual Scaling
            Bitmap newImage = new Bitmap(newWidth, newHeight);
            // Only the `Graphics` object is disposed here. The caller owns both the returned
            // bitmap and the untouched source image.
            using (Graphics graphics = Graphics.FromImage(newImage))
                graphics.DrawImage(image, 0, 0, newWidth, newHeight);
            return newImage;
        }

        /// <summary>
        /// Each `PropertyElement` value has exactly one branch, tested in order. `Default`,
        /// `StaticText`, `SelectedFilter` and `DatePicker` do not need `repDef`. The remaining
        /// elements are read from `repDef` and yield "" when it is null. `qResult` and `qState` may
        /// be null, in which case the branches that need them return empty text.
        /// </summary>
        public static string ResolveTextContents(
            Report repDef,
            TextPresenter textPresenterDef,
            QueryResult qResult,
            QueryState qState)
        {
            string returnValue = string.Empty;
            // `Default` uses a query-driven value when the value section names an identification
            // query, and otherwise falls back to the static text.
            if (textPresenterDef.PropertyElement == ReportPropertyElement.Default)
            {
                if (textPresenterDef.ValueSection != null)
                {
                    // `ColumnSection` is always dereferenced here, while `RowSection` is read only
                    // when the column query is empty. Both sections must therefore exist whenever
                    // `ValueSection` is set.
                    if (!string.IsNullOrEmpty(textPresenterDef.ValueSection.ColumnSection.SectionIdentificationQuery) ||
                        !string.IsNullOrEmpty(textPresenterDef.ValueSection.RowSection.SectionIdentificationQuery))
                    {
                        returnValue = ExtractValueFromQueryResult(textPresenterDef, qResult);
                        if (!string.IsNullOrEmpty(textPresenterDef.StaticText))
                        {
                            // `{VALUE}` is a template slot. `StaticText` "Total: {VALUE}" with an
                            // extracted "1,234" gives "Total: 1,234". Without the slot, the static
                            // text is ignored and the raw value is returned.
                            if (textPresenterDef.StaticText.Contains("{VALUE}"))
                            {
                                returnValue = textPresenterDef.StaticText.Replace("{VALUE}", returnValue);
                            }
                        }
                    }
                    else
                    {
                        returnValue = textPresenterDef.StaticText;
                    }
                }
                else
                {
                    returnValue = textPresenterDef.StaticText;
                }
            }
            else if (textPresenterDef.PropertyElement == ReportPropertyElement.StaticText)
            {
                returnValue = textPresenterDef.StaticText;
            }
            else if (textPresenterDef.PropertyElement == ReportPropertyElement.SelectedFilter)
            {
                // For `SelectedFilter`, `StaticText` holds a comma-separated list of filter IDs
                // whose applied captions are joined. An empty list means all applied filters, with
                // the date picker first.
                string selectedFiltersString = string.Empty;
                // With no query state, no filters can be read and the result stays "".
                if (qState != null)
                {
                    // "Region,Product" gives two IDs. Empty entries are dropped, so ",," counts as
                    // no IDs and takes the all-filters branch. IDs are not trimmed, so "Region,
                    // Product" searches for " Product".
                    string[] splitStaticTextFilter = textPresenterDef.StaticText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (splitStaticTextFilter.Length > 0)
                    {
                        foreach (string filterId in splitStaticTextFilter)
                        {
                            // IDs are compared after lower-casing both sides, so "REGION" matches
                            // "region". Every applied item with a matching ID contributes its
                            // caption, in list order.
                            var selectedItems = qState.AppliedFilterItems.Where(p => p.FilterID.ToLower() == filterId.ToLower());
                            if (selectedItems != null)
                            {
                                foreach (var currItem in selectedItems)
                                {
                                    selectedFiltersString = selectedFiltersString + currItem.Caption + ", ";
                                }
                            }
                        }
                    }
                    else
                    {
                        // The date picker contributes only the caption of its first `TupleCP`
                        // element, and only when that tuple exists and has elements.
                        if (qState.DatePickerAfi != null && qState.DatePickerAfi.TupleCP != null && qState.DatePickerAfi.TupleCP.Elements.Count > 0)
                        {
                            selectedFiltersString = selectedFiltersString + qState.DatePickerAfi.TupleCP.Elements[0].Caption + ", ";
                        }
                        foreach (AppliedFilterItem afi in qState.AppliedFilterItems)
                        {
                            // Applied items carrying the date picker filter ID are skipped here,
                            // because the date picker was already listed above.
                            if (afi.FilterID != GlobalConstants.DATE_PICKER_FILTER_ID)
                            {
                                selectedFiltersString = selectedFiltersString + afi.Caption + ", ";
                            }
                        }
                    }
                }

                // Each caption was followed by ", ", so a trailing separator must be removed.
                // "North, Bikes, " is trimmed of whitespace to "North, Bikes," and then of commas
                // to "North, Bikes".
                selectedFiltersString = selectedFiltersString.Trim();
                selectedFiltersString = selectedFiltersString.Trim(',');

                returnValue = selectedFiltersString;
            }
            else if (textPresenterDef.PropertyElement == ReportPropertyElement.DatePicker)
            {
                // For `DatePicker`, `StaticText` either is empty, which selects the current
                // caption, or holds one of the tokens in the switch below.
                DatePickerAppliedFilterItem datePickerAfi = null;
                if (qState != null)
                {
                    datePickerAfi = qState.DatePickerAfi;
                }

                string datePickerElementValue = string.Empty;
                if (datePickerAfi == null)
                {
                    // This literal message is what the presenter shows when no date picker item is
                    // available, including when `qState` is null.
                    datePickerElementValue = "** No DatePicker FilterItem found **";
                }
                else if (string.IsNullOrEmpty(textPresenterDef.StaticText))
                {
                    // With no token, the caption of the first `TupleCP` element is used, or ""
                    // when the tuple is missing or empty.
                    if (datePickerAfi.TupleCP != null && datePickerAfi.TupleCP.Elements.Count > 0)
                    {
                        datePickerElementValue = datePickerAfi.TupleCP.Elements[0].Caption;
                    }
                }
                else
                {
                    // The whole `StaticText` must equal a token exactly, with matching case and no
                    // surrounding text. An unknown token leaves the value as "". Apart from the
                    // two caption cases that coalesce with `?? ""`, a null field on the item is
                    // returned as null.
                    switch (textPresenterDef.StaticText)
                    {
                        case "<<DP_CP_MEMBER>>":
                            datePickerElementValue = datePickerAfi.CP_Member;
                            break;

                        case "<<DP_CP_MEMBER_CAPTION>>":
                            datePickerElementValue = datePickerAfi.CP_Member_Caption;
                            break;

                        case "<<DP_CP_MEMBER_END>>":
                            datePickerElementValue = datePickerAfi.CP_Member_End;
                            break;

                        case "<<DP_CP_MEMBER_START>>":
                            datePickerElementValue = datePickerAfi.CP_Member_Start;
                            break;

                        case "<<DP_CP_SET>>":
                            datePickerElementValue = datePickerAfi.CP_Set;
                            break;

                        case "<<DP_PP_MEMBER>>":
                            datePickerElementValue = datePickerAfi.PP_Member;
                            break;

                        case "<<DP_PP_MEMBER_CAPTION>>":
                            datePickerElementValue = datePickerAfi.PP_Member_Caption;
                            break;

                        case "<<DP_PP_MEMBER_END>>":
                            datePickerElementValue = datePickerAfi.PP_Member_End;
                            break;

                        case "<<DP_PP_MEMBER_START>>":
                            datePickerElementValue = datePickerAfi.PP_Member_Start;
                            break;

                        case "<<DP_PP_SET>>":
                            datePickerElementValue = datePickerAfi.PP_Set;
                            break;

                        case "<<DP_YTD_MEMBER>>":
                            datePickerElementValue = datePickerAfi.YTD_Member;
                            break;

                        case "<<DP_YTD_MEMBER_CAPTION>>":
                            datePickerElementValue = datePickerAfi.YTD_Member_Caption;
                            break;

                        case "<<DP_YTD_MEMBER_END>>":
                            datePickerElementValue = datePickerAfi.YTD_Member_End;
                            break;

                        case "<<DP_YTD_MEMBER_START>>":
                            datePickerElementValue = datePickerAfi.YTD_Member_Start;
                            break;

                        case "<<DP_YTD_SET>>":
                            datePickerElementValue = datePickerAfi.YTD_Set;
                            break;

                        case "<<DP_YTDLY_MEMBER>>":
                            datePickerElementValue = datePickerAfi.YTDLY_Member;
                            break;

                        case "<<DP_YTDLY_MEMBER_CAPTION>>":
                            datePickerElementValue = datePickerAfi.YTDLY_Member_Caption;
                            break;

                        case "<<DP_YTDLY_MEMBER_END>>":
                            datePickerElementValue = datePickerAfi.YTDLY_Member_End;
                            break;

                        case "<<DP_YTDLY_MEMBER_START>>":
                            datePickerElementValue = datePickerAfi.YTDLY_Member_Start;
                            break;

                        case "<<DP_YTDLY_SET>>":
                            datePickerElementValue = datePickerAfi.YTDLY_Set;
                            break;

                        case "<<DP_PTD_MEMBER>>":
                            datePickerElementValue = datePickerAfi.PTD_Member;
                            break;

                        case "<<DP_PTD_MEMBER_CAPTION>>":
                            datePickerElementValue = datePickerAfi.PTD_Member_Caption;
                            break;

                        case "<<DP_PTD_MEMBER_END>>":
                            datePickerElementValue = datePickerAfi.PTD_Member_End;
                            break;

                        case "<<DP_PTD_MEMBER_START>>":
                            datePickerElementValue = datePickerAfi.PTD_Member_Start;
                            break;

                        case "<<DP_PTD_SET>>":
                            datePickerElementValue = datePickerAfi.PTD_Set;
                            break;

                        case "<<DP_PTDLY_MEMBER>>":
                            datePickerElementValue = datePickerAfi.PTDLY_Member;
                            break;

                        case "<<DP_PTDLY_MEMBER_CAPTION>>":
                            datePickerElementValue = datePickerAfi.PTDLY_Member_Caption;
                            break;

                        case "<<DP_PTDLY_MEMBER_END>>":
                            datePickerElementValue = datePickerAfi.PTDLY_Member_End;
                            break;

                        case "<<DP_PTDLY_MEMBER_START>>":
                            datePickerElementValue = datePickerAfi.PTDLY_Member_Start;
                            break;

                        case "<<DP_PTDLY_SET>>":
                            datePickerElementValue = datePickerAfi.PTDLY_Set;
                            break;

                        case "<<DP_SQL_MEMBER>>":
                            datePickerElementValue = datePickerAfi.SqlMemberName;
                            break;

                        case "<<DP_SQL_MEMBER_ESCAPED>>":
                            datePickerElementValue = datePickerAfi.SqlMemberNameEscaped;
                            break;

                        case "<<DP_SELECTED_MEMBER_DAY>>":
                            datePickerElementValue = datePickerAfi.SELECTEDDAY_Member;
                            break;

                        case "<<DP_SELECTED_MEMBER_DAY_CAPTION>>":
                            // `?? ""` turns a missing caption into empty text instead of null.
                            datePickerElementValue = datePickerAfi.SELECTEDDAY_Member_Caption ?? "";
                            break;

                        case "<<DP_SELECTED_MEMBER_WEEKDAY>>":
                            datePickerElementValue = datePickerAfi.SELECTEDWEEKDAY_Member;
                            break;

                        case "<<DP_SELECTED_MEMBER_WEEKDAY_CAPTION>>":
                            datePickerElementValue = datePickerAfi.SELECTEDWEEKDAY_Member_Caption ?? "";
                            break;

                        case "<<DP_LAST_SELECTED_MEMBER_DAY>>":
                            datePickerElementValue = datePickerAfi.LastSELECTEDDAY_Member;
                            break;

                        case "<<DP_LAST_SELECTED_MEMBER_WEEKDAY>>":
                            datePickerElementValue = datePickerAfi.LastSELECTEDWEEKDAY_Member;
                            break;

                        case "<<DP_TODAY_DAY>>":
                            datePickerElementValue = datePickerAfi.Today_Day_Member;
                            break;

                        case "<<DP_TODAY_WEEKDAY>>":
                            datePickerElementValue = datePickerAfi.Today_WeekDay_Member;
                            break;
                    }
                }

                returnValue = datePickerElementValue;
            }
            else if (repDef != null)
            {
                // Report-level elements. An element with no case here, such as one added to the
                // enum later, returns "".
                switch (textPresenterDef.PropertyElement)
                {
                    case ReportPropertyElement.Caption:
                        returnValue = repDef.Caption;
                        break;

                    case ReportPropertyElement.Description:
                        returnValue = repDef.Description;
                        break;

                    case ReportPropertyElement.Folder:
                        returnValue = repDef.Folder;
                        break;

                    case ReportPropertyElement.Query:
                        // A report without a query shows "N/A" rather than an empty string.
                        if (repDef.Query != null)
                        {
                            returnValue = repDef.Query.Caption;
                        }
                        else
                        {
                            returnValue = "N/A";
                        }
                        break;

                    case ReportPropertyElement.LastUpdated:
                        returnValue = repDef.LastSaved;
                        break;

                    case ReportPropertyElement.LastDataUpdate:
                        // Without a query result, `LastDataUpdate`, `LastSchemaUpdate` and
                        // `ExecutionDate` stay "". When a result exists, the value is formatted
                        // with its default `ToString`.
                        if (qResult != null)
                        {
                            returnValue = qResult.LastDataUpdate.ToString();
                        }
                        break;

                    case ReportPropertyElement.LastSchemaUpdate:
                        if (qResult != null)
                        {
                            returnValue = qResult.LastSchemaUpdate.ToString();
                        }
                        break;

                    case ReportPropertyElement.ExecutionDate:
                        if (qResult != null)
                        {
                            returnValue = qResult.ExecutionEnded.ToString();
                        }
                        break;

                    case ReportPropertyElement.ExecutionOwner:
                        // `ExecutionOwner` is always "N/A", whatever the report or result holds.
                        returnValue = "N/A";
                        break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Reads a single display value from the query result for the presenter's value section. A
        /// null `qResult` gives "". For a `Cells` slice, the cells found are used. For
        /// `RowMembers`, the member from the row section is used, and for any other slice the
        /// member from the column section.
        /// </summary>
        private static string ExtractValueFromQueryResult(TextPresenter textPresenterDef, QueryResult qResult)
        {
            string returnValue = string.Empty;
            if (qResult != null)
            {
                QueryMember resultMember = null;

                if (textPresenterDef.ValueSection.SliceType == SliceType.Cells)
                {
                    var foundCells = qResult.GetCellsFromSection(textPresenterDef.ValueSection);
                    // A value is shown only when the section resolves to exactly one cell. No
                    // cells or several cells both give "", because no single value can be chosen.
                    if (foundCells == null || foundCells.Count == 0)
                    {
                        returnValue = "";
                    }
                    else if (foundCells.Count == 1)
                    {
                        // The cell's formatted value is used, so number formatting such as
                        // "1,234.50" comes from the query result and not from the raw value.
                        returnValue = foundCells[0].FormattedValue;
                    }
                    else
                    {
                        returnValue = "";
                    }
                }
                else
                {
                    if (textPresenterDef.ValueSection.SliceType == SliceType.RowMembers)
                    {
                        resultMember = qResult.GetMemberFromSection(textPresenterDef.ValueSection.RowSection);
                    }
                    else
                    {
                        resultMember = qResult.GetMemberFromSection(textPresenterDef.ValueSection.ColumnSection);
                    }

                    // A section that matches no member gives "", otherwise the member's caption.
                    if (resultMember != null)
                    {
                        returnValue = resultMember.Caption;
                    }
                    else
                    {
                        returnValue = "";
                    }
                }
            }

            return returnValue;
        }
    }
}
