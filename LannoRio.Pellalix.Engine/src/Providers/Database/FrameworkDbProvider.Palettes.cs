/*
 * Reads and writes followers, palettes, palette colors, system colors and skins. Each method asks
 * SQLStatements for SQL text and runs it through sqlQuery. Reads return null when no statement
 * comes back and an empty list when the query yields no table. Otherwise each DataRow becomes a
 * model object with IsDirty cleared. Palette reads load palettes first, then colors, and attach
 * each color to its palette by PaletteID. Saves call ValidateVersionElement, send elements marked
 * for deletion to the matching Delete method, and then insert or update depending on IsNew. Caught
 * exceptions are stored in SQLErrorMessage; reads and versioned saves rethrow them, while deletes
 * and direct writes return false.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Pellalix.Common;
using LannoRio.Pellalix.Engine.Followers;
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Schemas.Database;
using Pellalix.Engine.Providers.Database;
using Pellalix.Common.Olap;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {
        #region Followers
        /// <summary>
        /// Actor goes straight to SQLStatements.GetStoresFollowingMe, including when it keeps its
        /// null default, so any narrowing by actor is decided by that statement builder.
        /// </summary>
        public List<Follower> GetFollowers(QueryConnection queryConnection, string Actor = null)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetFollowers");
            }

            string cmdtxt = "";

            try
            {
                cmdtxt = SQLStatements.GetStoresFollowingMe(Actor);
                // An empty statement means nothing can be queried, so the caller gets null rather
                // than an empty list; callers have to tell these two results apart.
                if (String.IsNullOrEmpty(cmdtxt)) { return null; }

                List<Follower> listFollowers = new List<Follower>();

                DataTable dtFollowing = sqlQuery.ExecuteReadSQL(cmdtxt, queryConnection, null);
                // A null table counts as no rows and returns the empty list created above.
                if (dtFollowing is null) { return listFollowers; }

                foreach (DataRow dr in dtFollowing.Rows)
                {
                    try
                    {
                        // Each row supplies the Actor and Follows columns. A row that cannot be
                        // read is logged here and rethrown, which abandons the whole list instead
                        // of skipping that row.
                        var actor = GetDataRowField<string>(dr, "Actor");
                        var follows = GetDataRowField<string>(dr, "Follows");

                        var follower = new Follower()
                        {
                            Actor = actor,
                            Follows = follows
                        };

                        listFollowers.Add(follower);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + listFollowers.Count.ToString() + " followers from the database.");
                }
                return listFollowers;
            }
            catch (Exception exc)
            {
                // The readable message stays in SQLErrorMessage for callers, and the bare throw
                // rethrows the same exception with its stack trace kept.
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                throw;
            }

            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetFollowers");
                }
            }
        }

          #endregion

        #region Palette
        /// <summary>
        /// Uses the provider's own QueryConnection; the overload below lets a caller read over
        /// another connection.
        /// </summary>
        public List<Palette> GetPalettes()
        {
            return GetPalettes(QueryConnection);
        }

        /// <summary>
        /// Builds the palette list in two queries over the given connection: palette rows first,
        /// then all color rows, which are attached to their palettes.
        /// </summary>
        public List<Palette> GetPalettes(QueryConnection queryConnection)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetPalettes");
            }

            string cmdtxt = "";

            try
            {
                cmdtxt = SQLStatements.GetPalettes();
                // Null here, not an empty list, signals that no palette statement was available.
                if (String.IsNullOrEmpty(cmdtxt)) { return null; }

                List<Palette> listPalettes = new List<Palette>();

                DataTable dtPalettes = sqlQuery.ExecuteReadSQL(cmdtxt, queryConnection, null);
                if (dtPalettes is null) { return listPalettes; }

                foreach (DataRow dr in dtPalettes.Rows)
                {
                    try
                    {
                        var paletteID = GetDataRowField<string>(dr, "PaletteID");
                        var paletteDescription = GetDataRowField<string>(dr, "PaletteDescription");
                        var lastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                        var lastSavedBy = GetDataRowField<string>(dr, "UpdatedBy");
                        // The nullable type lets IsStandardPalette carry null as well as true or
                        // false.
                        var isStandardPalette = GetDataRowField<bool?>(dr, "IsStandardPalette");

                        var palette = new Palette()
                        {
                            PaletteID = paletteID,
                            PaletteDescription = paletteDescription,
                            IsStandardPalette = isStandardPalette,
                            LastSaved = lastSaved,
                            LastSavedBy = lastSavedBy
                        };
                        // Cleared so that a freshly loaded palette counts as unchanged.
                        palette.IsDirty = false;
                        listPalettes.Add(palette);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                // Second pass: every palette color is read in one query, not one query per
                // palette. If this statement is empty, the method returns null even though the
                // palettes were already loaded.
                cmdtxt = SQLStatements.GetPaletteColors();
                if (String.IsNullOrEmpty(cmdtxt)) { return null; }

                dtPalettes = sqlQuery.ExecuteReadSQL(cmdtxt, queryConnection, null);
                // A null color table leaves the palettes without colors but still returns them.
                if (dtPalettes is null) { return listPalettes; }

                foreach (DataRow dr in dtPalettes.Rows)
                {
                    try
                    {
                        var paletteColorID = GetDataRowField<string>(dr, "PaletteColorID");
                        var paletteID = GetDataRowField<string>(dr, "PaletteID");
                        // Each row becomes a SystemColor that carries only ColorID and its Start
                        // and End values; ColorDescription and update metadata are not filled in
                        // here.
                        var colorID = GetDataRowField<short>(dr, "ColorID");
                        var colorStart = GetDataRowField<string>(dr, "Start");
                        var colorEnd = GetDataRowField<string>(dr, "End");

                        var systemColor = new SystemColor
                        {
                            ColorID = colorID,
                            StartColor = colorStart,
                            EndColor = colorEnd
                        };

                        // Linear search for each color row, so the cost grows with palette count
                        // times color rows. Example: palettes A and B with color rows for A, A and
                        // C give A two colors and B none, and the C row is dropped because no
                        // palette matches. If IDs repeat, FirstOrDefault takes the first match.
                        var palette = listPalettes.Where(p => p.PaletteID == paletteID).FirstOrDefault();
                        if (palette != null)
                        {
                            // Cleared again after the palette is touched here, so a palette still
                            // reads as unchanged once its Colors list is filled.
                            palette.IsDirty = false;
                            palette.Colors.Add(systemColor);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + listPalettes.Count.ToString() + " Palettes from the database.");
                }
                return listPalettes;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                throw;
            }

            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetPalettes");
                }
            }
        }

        /// <summary>
        /// Saves one palette through SaveVersionElement, using the full insert and update
        /// statements.
        /// </summary>
        public bool SavePalette(Palette Palette)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SavePalette");
            }
            string cmdtxt = "";
            try
            {
                // Runs before the deletion check, so a palette marked for deletion also goes
                // through version validation first.
                ValidateVersionElement(Palette);
                if (Palette.Status == PellalixBaseElementStatus.MarkedForDeletion)
                {
                    // A deletion skips the save and returns DeletePalette's result, which is false
                    // rather than an exception when the delete fails.
                    return DeletePalette(Palette);
                }

                if (Palette.IsNew)
                {
                    cmdtxt = SQLStatements.InsertPalette(Palette, UserName);
                }
                else
                {
                    // Updates also pass the class field _tmpLastSaved and the current UserName to
                    // the statement builder.
                    cmdtxt = SQLStatements.UpdatePalette(Palette, _tmpLastSaved, UserName);
                }

                // An empty statement returns false without setting SQLErrorMessage.
                if (String.IsNullOrEmpty(cmdtxt)) { return false; }
                var result = SaveVersionElement(Palette, cmdtxt);

                // IsNew is cleared only after a successful save, so a failed insert is attempted
                // as an insert again next time.
                if (result) { Palette.IsNew = false; }

                return result;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End SavePalette");
                }
            }
        }

        /// <summary>
        /// Follows the same steps as SavePalette, but builds its statements with
        /// InsertPaletteSimple and UpdatePaletteSimple.
        /// </summary>
        public bool SavePaletteSimple(Palette Palette)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SavePaletteSimple");
            }
            string cmdtxt = "";
            try
            {
                ValidateVersionElement(Palette);
                if (Palette.Status == PellalixBaseElementStatus.MarkedForDeletion)
                {
                    return DeletePalette(Palette);
                }

                if (Palette.IsNew)
                {
                    cmdtxt = SQLStatements.InsertPaletteSimple(Palette, UserName);
                }
                else
                {
                    cmdtxt = SQLStatements.UpdatePaletteSimple(Palette, _tmpLastSaved, UserName);
                }

                if (String.IsNullOrEmpty(cmdtxt)) { return false; }
                var result = SaveVersionElement(Palette, cmdtxt);

                if (result) { Palette.IsNew = false; }

                return result;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End SavePaletteSimple");
                }
            }
        }

        /// <summary>
        /// Saves each palette in list order and ignores the individual results. True therefore
        /// means only that no exception escaped; a palette whose save returned false still leaves
        /// this method returning true. An exception stops the loop after the palettes before it
        /// were already passed to SavePaletteSimple. A null list throws, and that exception is
        /// recorded and rethrown.
        /// </summary>
        public bool SavePalettesSimple(List<Palette> palettes)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SavePalettesSimple");
            }

            try
            {
                foreach (var palette in palettes)
                {
                    SavePaletteSimple(palette);
                }
                return true;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End SavePalettesSimple");
                }
            }
        }

        /// <summary>
        /// Reads one palette by ID over the provider's QueryConnection, then attaches its colors
        /// from a second query.
        /// </summary>
        public Palette GetPalette(string PaletteID)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetPalette");
            }

            string cmdtxt = "";

            try
            {
                // A null or empty ID returns null before any query runs.
                if (string.IsNullOrEmpty(PaletteID)) { return null; }

                cmdtxt = SQLStatements.GetPalette(PaletteID);
                if (String.IsNullOrEmpty(cmdtxt)) { return null; }

                DataTable dtPalette = sqlQuery.ExecuteReadSQL(cmdtxt, QueryConnection, null);
                // Unlike the list reads, a null table returns null here, because there is no
                // palette to return.
                if (dtPalette is null) { return null; }

                Palette pal = null;

                // If the query returns several rows, each one replaces the previous palette, so
                // the last row wins.
                foreach (DataRow dr in dtPalette.Rows)
                {
                    try
                    {
                        var paletteID = GetDataRowField<string>(dr, "PaletteID");
                        var paletteDescription = GetDataRowField<string>(dr, "PaletteDescription");
                        var lastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                        var lastSavedBy = GetDataRowField<string>(dr, "UpdatedBy");
                        var isStandardPalette = GetDataRowField<bool?>(dr, "IsStandardPalette");

                        pal = new Palette()
                        {
                            PaletteID = paletteID,
                            PaletteDescription = paletteDescription,
                            IsStandardPalette = isStandardPalette,
                            LastSaved = lastSaved,
                            LastSavedBy = lastSavedBy
                        };
                        pal.IsDirty = false;
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                // No row means no palette, so the color query is skipped entirely.
                if (pal == null)
                {
                    return null;
                }

                // Loads every palette color, not just this palette's, and filters below. An empty
                // statement returns null even though the palette was found.
                cmdtxt = SQLStatements.GetPaletteColors();
                if (String.IsNullOrEmpty(cmdtxt)) { return null; }

                dtPalette = sqlQuery.ExecuteReadSQL(cmdtxt, QueryConnection, null);
                if (dtPalette is null) { return pal; }

                foreach (DataRow dr in dtPalette.Rows)
                {
                    try
                    {
                        var paletteColorID = GetDataRowField<string>(dr, "PaletteColorID");
                        var paletteID = GetDataRowField<string>(dr, "PaletteID");
                        var colorID = GetDataRowField<short>(dr, "ColorID");
                        var colorStart = GetDataRowField<string>(dr, "Start");
                        var colorEnd = GetDataRowField<string>(dr, "End");

                        // Rows for other palettes are skipped. All fields are read before this
                        // check, so an unreadable row that belongs to another palette still fails
                        // the whole call.
                        if (paletteID != pal.PaletteID) { continue; }

                        var systemColor = new SystemColor
                        {
                            ColorID = colorID,
                            StartColor = colorStart,
                            EndColor = colorEnd
                        };

                        pal.Colors.Add(systemColor);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                // Cleared after Colors is filled, so the returned palette counts as unchanged.
                pal.IsDirty = false;
                return pal;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetPalette");
                }
            }
        }


        /// <summary>
        /// Removes the palette's color rows first, then the palette row itself.
        /// </summary>
        public bool DeletePalette(Palette Palette)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start DeletePalette");
            }
            string cmdtxt = "";
            // Reads every palette color and deletes those whose PaletteId equals this palette's
            // ID. This loop runs outside the try block, so an exception from GetPaletteColors
            // reaches the caller instead of becoming false. Each DeletePaletteColor result is
            // ignored, so the palette delete goes ahead even if a color delete returned false.
            foreach (var paletteColor in GetPaletteColors().Where(x => x.PaletteId == Palette.PaletteID))
            {
                DeletePaletteColor(paletteColor);
            }
            
            try
            {
                cmdtxt = SQLStatements.DeletePalette(Palette);
                if (String.IsNullOrEmpty(cmdtxt)) { return false; }
                sqlQuery.ExecuteWriteSQL(cmdtxt, QueryConnection);
                return true;
            }
            catch (Exception exc)
            {
                // Unlike the read methods, a failed delete records the message and returns false
                // instead of rethrowing.
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End DeletePalette");
                }
            }
        }
        /// <summary>
        /// Runs one statement from SQLStatements.DeletePalettes. Unlike DeletePalette, this method
        /// does not delete palette colors itself first.
        /// </summary>
        public bool DeletePalettes()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start DeletePalettes");
            }

            string cmdtxt = "";

            try
            {
                cmdtxt = SQLStatements.DeletePalettes();
                if (String.IsNullOrEmpty(cmdtxt)) { return false; }
                sqlQuery.ExecuteWriteSQL(cmdtxt, QueryConnection);
                return true;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End DeletePalettes");
                }
            }
        }
        #endregion

        #region PaletteColor
        public List<PaletteColor> GetPaletteColors()
        {
            return GetPaletteColors(QueryConnection);
        }

        /// <summary>
        /// Reads through GetPaletteColorsSimple, whose rows carry a numeric PaletteColorID and
        /// update metadata. This is a different statement from the one GetPalettes and GetPalette
        /// use to attach colors.
        /// </summary>
        public List<PaletteColor> GetPaletteColors(QueryConnection queryConnection)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetPaletteColors");
            }

            string cmdtxt = "";

            try
            {
                cmdtxt = SQLStatements.GetPaletteColorsSimple();
                if (String.IsNullOrEmpty(cmdtxt)) { return null; }

                List<PaletteColor> listPaletteColors = new List<PaletteColor>();

                DataTable dtPaletteColors = sqlQuery.ExecuteReadSQL(cmdtxt, queryConnection, null);
                // A null table yields the empty list, which keeps the filtering in DeletePalette
                // free of a null result on this path.
                if (dtPaletteColors is null) { return listPaletteColors; }

                foreach (DataRow dr in dtPaletteColors.Rows)
                {
                    try
                    {
                        // PaletteColorID is read as a short and stored as text, so an ID of 7
                        // becomes "7" on the model.
                        var paletteColorId = GetDataRowField<short>(dr, "PaletteColorID");
                        var paletteId = GetDataRowField<string>(dr, "PaletteID");
                        var colorID = GetDataRowField<short>(dr, "ColorID");
                        var lastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                        var lastSavedBy = GetDataRowField<string>(dr, "UpdatedBy");

                        var paletteColor = new PaletteColor()
                        {
                            PaletteId = paletteId,
                            PaletteColorId = paletteColorId.ToString(),
                            ColorId = colorID,
                            LastSaved = lastSaved,
                            LastSavedBy = lastSavedBy
                        };
                        // Cleared so the loaded color counts as unchanged.
                        paletteColor.IsDirty = false;
                        listPaletteColors.Add(paletteColor);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }
                return listPaletteColors;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetPaletteColors");
                }
            }
        }

        /// <summary>
        /// identityInsertOn reaches only the insert statement; updates do not use it.
        /// </summary>
        public bool SavePaletteColor(PaletteColor paletteColor, bool identityInsertOn)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SavePaletteColor");
            }
            string cmdtxt = "";
            try
            {
                ValidateVersionElement(paletteColor);
                if (paletteColor.Status == PellalixBaseElementStatus.MarkedForDeletion)
                {
                    // A deletion returns DeletePaletteColor's result directly, which is false on
                    // failure rather than an exception.
                    return DeletePaletteColor(paletteColor);
                }

                if (paletteColor.IsNew)
                {
                    cmdtxt = SQLStatements.InsertPaletteColor(paletteColor, identityInsertOn, UserName);
                }
                else
                {
                    cmdtxt = SQLStatements.UpdatePaletteColor(paletteColor, _tmpLastSaved, UserName);
                }

                // An empty statement returns false without a message.
                if (String.IsNullOrEmpty(cmdtxt)) { return false; }
                var result = SaveVersionElement(paletteColor, cmdtxt);

                // As with palettes, IsNew is cleared only after SaveVersionElement reports
                // success.
                if (result) { paletteColor.IsNew = false; }

                return result;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End SavePaletteColor");
                }
            }
        }

        /// <summary>
        /// Follows the same loop rule as SavePalettesSimple: per-item results are ignored, true
        /// means no exception escaped, and the same identityInsert flag goes to every color.
        /// </summary>
        public bool SavePaletteColors(List<PaletteColor> paletteColors, bool identityInsert)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SavePaletteColors");
            }

            try
            {
                foreach (PaletteColor paletteColor in paletteColors)
                {
                    SavePaletteColor(paletteColor, identityInsert);
                }
                return true;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End SavePaletteColors");
                }
            }
        }

        /// <summary>
        /// Deletes one color through the statement built from the model. Any exception is recorded
        /// and turned into false, which is the value DeletePalette ignores.
        /// </summary>
        public bool DeletePaletteColor(PaletteColor paletteColor)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start DeletePaletteColor");
            }
            string cmdtxt = "";

            try
            {
                cmdtxt = SQLStatements.DeletePaletteColor(paletteColor);
                if (String.IsNullOrEmpty(cmdtxt)) { return false; }
                sqlQuery.ExecuteWriteSQL(cmdtxt, QueryConnection);
                return true;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End DeletePaletteColor");
                }
            }
        }

        /// <summary>
        /// Removes palette colors with a single statement and returns false with no message when
        /// that statement is empty.
        /// </summary>
        public bool DeletePaletteColors()
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start DeletePaletteColors");
            }

            string cmdtxt = "";

            try
            {
                cmdtxt = SQLStatements.DeletePaletteColors();
                if (String.IsNullOrEmpty(cmdtxt)) { return false; }
                sqlQuery.ExecuteWriteSQL(cmdtxt, QueryConnection);
                return true;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End DeletePaletteColors");
                }
            }
        }
        #endregion

        #region SystemColor
        public List<SystemColor> GetSystemColors()
        {
            return GetSystemColors(QueryConnection);
        }

        /// <summary>
        /// Unlike the colors attached during palette reads, system colors read here also carry
        /// their description and update metadata.
        /// </summary>
        public List<SystemColor> GetSystemColors(QueryConnection queryConnection)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start GetSystemColors");
            }

            string cmdtxt = "";

            try
            {
                cmdtxt = SQLStatements.GetSystemColors();
                if (String.IsNullOrEmpty(cmdtxt)) { return null; }

                List<SystemColor> listSystemColor = new List<SystemColor>();

                DataTable dtSystemColors = sqlQuery.ExecuteReadSQL(cmdtxt, queryConnection, null);
                // A null table counts as no rows.
                if (dtSystemColors is null) { return listSystemColor; }

                foreach (DataRow dr in dtSystemColors.Rows)
                {
                    try
                    {
                        var colorID = GetDataRowField<short>(dr, "ColorID");
                        var colorDescription = GetDataRowField<string>(dr, "ColorDescription");
                        var colorStart = GetDataRowField<string>(dr, "Start");
                        var colorEnd = GetDataRowField<string>(dr, "End");
                        var lastSaved = GetDateTimeDataRowField(dr, "UpdatedDate");
                        var lastSavedBy = GetDataRowField<string>(dr, "UpdatedBy");

                        var systemColor = new SystemColor()
                        {
                            ColorID = colorID,
                            ColorDescription = colorDescription,
                            LastSaved = lastSaved,
                            LastSavedBy = lastSavedBy,
                            StartColor = colorStart,
                            EndColor = colorEnd
                        };
                        // Cleared so that loaded colors count as unchanged.
                        systemColor.IsDirty = false;
                        listSystemColor.Add(systemColor);
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, string.Empty);
                        throw;
                    }
                }

                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("Read " + listSystemColor.Count.ToString() + " SystemColors from the database.");
                }
                return listSystemColor;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                throw;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End GetSystemColors");
                }
            }
        }

        /// <summary>
        /// Writes directly with ExecuteWriteSQL rather than through SaveVersionElement, and returns
        /// false on any caught failure instead of rethrowing.
        /// </summary>
        public bool SaveSystemColor(SystemColor systemColor)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveSystemColor");
            }
            string cmdtxt = "";
            try
            {
                ValidateVersionElement(systemColor);
                // Model validation runs before the deletion check, so a color that fails Validate
                // cannot be deleted through this method. Its ValidationMessage becomes
                // SQLErrorMessage for the caller.
                if (!systemColor.Validate())
                {
                    SQLErrorMessage = systemColor.ValidationMessage;
                    return false;
                }
                if (systemColor.Status == PellalixBaseElementStatus.MarkedForDeletion)
                {
                    return DeleteSystemColor(systemColor);
                }

                if (systemColor.IsNew)
                {
                    cmdtxt = SQLStatements.InsertSystemColor(systemColor, UserName);
                }
                else
                {
                    // As with palettes, updates pass _tmpLastSaved and UserName to the statement
                    // builder.
                    cmdtxt = SQLStatements.UpdateSystemColor(systemColor, _tmpLastSaved, UserName);
                }

                if (String.IsNullOrEmpty(cmdtxt)) { return false; }
                sqlQuery.ExecuteWriteSQL(cmdtxt, QueryConnection);

                // On success this method clears IsDirty but does not change IsNew.
                systemColor.IsDirty = false;
                return true;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End SaveSystemColor");
                }
            }
        }
        #endregion



        #region Skin
        /// <summary>
        /// Uses the same shape as SaveSystemColor: version check, model validation, then deletion,
        /// or an insert or update written directly.
        /// </summary>
        public bool SaveSkin(Skin skin)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start SaveSkin");
            }

            string cmdtxt = string.Empty;

            try
            {
                ValidateVersionElement(skin);
                if (!skin.Validate())
                {
                    // A skin that fails Validate is reported through SQLErrorMessage and never
                    // reaches the database.
                    SQLErrorMessage = skin.ValidationMessage;
                    return false;
                }

                if (skin.Status == PellalixBaseElementStatus.MarkedForDeletion)
                {
                    return DeleteSkin(skin);
                }

                if (skin.IsNew)
                {
                    cmdtxt = SQLStatements.InsertSkin(skin, UserName);
                }
                else
                {
                    // The skin update is built from the skin and UserName only; _tmpLastSaved is
                    // not passed, unlike the palette and color updates.
                    cmdtxt = SQLStatements.UpdateSkin(skin, UserName);
                }

                if (String.IsNullOrEmpty(cmdtxt)) { return false; }
                sqlQuery.ExecuteWriteSQL(cmdtxt, QueryConnection);

                // As with system colors, only IsDirty is reset here.
                skin.IsDirty = false;
                return true;
            }
            catch (Exception exc)
            {
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End SaveSkin");
                }
            }
        }
        #endregion

        #region Followers
        /// <summary>
        /// Sends the actor and the whole follows list to DeleteAndAddFollowers and runs the result
        /// as one ExecuteWriteSQL call. An empty statement returns false without a message.
        /// </summary>
        public bool UpdateFollowers(string actor, List<string> follows)
        {
            if (log.IsEnabled(LogLevel.Debug))
            {
                log.LogDebug("Start UpdateFollowers");
            }

            string cmdtxt = string.Empty;

            try
            {
                cmdtxt = SQLStatements.DeleteAndAddFollowers(actor, follows);
                if (String.IsNullOrEmpty(cmdtxt)) { return false; }
                sqlQuery.ExecuteWriteSQL(cmdtxt, QueryConnection);

                return true;
            }
            catch (Exception exc)
            {
                // A failed write records the message and returns false rather than rethrowing,
                // unlike GetFollowers.
                SQLErrorMessage = Functions.GetExceptionMessage(exc);
                return false;
            }
            finally
            {
                if (log.IsEnabled(LogLevel.Debug))
                {
                    log.LogDebug("End UpdateFollowers");
                }
            }
        }
        #endregion
    }
}
