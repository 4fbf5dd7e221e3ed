/*
 * Copies framework content from this provider, which acts as the source, into a target provider.
 * The caller's selected elements are sorted by UpdateOrder, and each element not marked Deleted is
 * copied on its own. Folders use the element object itself; every other type is reloaded by ID
 * from the source. Each copied element gets a result message, and each successful save raises a
 * running count. When system objects are included, a fixed series of global tables follows: global
 * variables, colours, palettes, HTML templates, configs, filter groups, column types, doc types,
 * input definitions, map layers and date-picker parameters. Each of these sections is replaced or
 * merged in the target, and the first section that throws ends the method with false.
 */
using LannoRio.Pellalix.Engine.General;
using LannoRio.Pellalix.Engine.Query.Definition;
using Pellalix.Common.Database;
using Pellalix.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Pellalix.Engine.Providers.Database;
using LannoRio.Pellalix.Engine.Schemas.Database;
using LannoRio.Pellalix.Engine.ReportDefinition.ReportEntities;

namespace LannoRio.Pellalix.Engine.Providers.Database
{
    public partial class FrameworkDbProvider : BaseSqlProvider, IDbProvider, IPellalixFrameworkProvider
    {
        /// <summary>
        /// Copies the selected elements, and optionally the system tables, from this provider into
        /// targetProvider. The return value reflects only the system-object sections. A failed
        /// element save or an element exception is recorded in that element's Message and does not
        /// change the result. numberOfUpdated counts only element saves that returned true.
        /// Elements in objectsToUpdate are changed in place: their Message is rewritten, and folder
        /// elements also get IsNew, LastSaved and LastSavedBy set. Running a system section is not
        /// undone by a later failure.
        /// </summary>
        public bool UpdateFramework(FrameworkDbProvider targetProvider, ref List<IPellalixBaseElement> objectsToUpdate, bool includeSystemObjects, bool includeTranslations, ISqlQuery sqlQuery, out int numberOfUpdated, out string systemObjectsMessage, out string translationsMessage)
        {
            // C# requires every out parameter to be assigned before any return. Setting them here
            // keeps the early return-false paths in the system-object sections valid. A caller
            // that gets false therefore still receives the count of elements already copied.
            numberOfUpdated = 0;
            systemObjectsMessage = string.Empty;
            translationsMessage = string.Empty;

            // The current instance is the data source and targetProvider is the destination. These
            // locals only alias the two instances, so every Get call below reads from this
            // provider and every Save or Delete call writes to the target.
            FrameworkDbProvider sourceProvider = this;
            FrameworkDbProvider sourceFramework = sourceProvider;
            FrameworkDbProvider targetFramework = targetProvider;

            // OrderBy is a stable sort, so elements with equal UpdateOrder keep their list order.
            // For example, A:2, B:1, C:1 are processed as B, C, A. ToList takes a snapshot, so the
            // loop walks a sorted copy while the caller's list keeps its original order.
            foreach (IPellalixBaseElement fwEntity in objectsToUpdate.OrderBy(p => p.UpdateOrder).ToList())
            {
                // Elements with status Deleted are skipped entirely. They get no message and no
                // count, and nothing is removed from the target for them here.
                if (fwEntity.Status != PellalixBaseElementStatus.Deleted)
                {
                    // Exceptions are caught per element. A failure in one load or save is logged
                    // and stored on that element's Message, and the loop moves on to the next
                    // element without counting it.
                    try
                    {
                        switch (fwEntity.EntityType)
                        {
                            case PellalixEntityType.Query:
                                // The query is read again from the source by the element's ID
                                // rather than taken from the element. If GetQuery returns null and
                                // the element is New, the IsNew assignment throws and the catch
                                // below records the exception message.
                                CommonQueryDefinition qryDefinition = sourceFramework.GetQuery(fwEntity.ID);

                                // IsNew is only ever set to true here, and only for elements whose
                                // status is New. For other statuses the definition keeps whatever
                                // IsNew value GetQuery gave it.
                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    qryDefinition.IsNew = true;
                                }

                                // Plain queries pass true as SaveQuery's third argument. Variant,
                                // source and parameter queries pass false in that position, and
                                // the other arguments are the same in all four cases.
                                if (!targetFramework.SaveQuery(qryDefinition, true, true, false))
                                {
                                    // The failure text goes onto the element for the caller to
                                    // show and includes a culture-formatted local timestamp. The
                                    // logged error carries only the entity type and ID, not the
                                    // name.
                                    fwEntity.Message = "Could not update query " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    // The success message is built regardless of log level because
                                    // it is also stored on the element. This check only decides
                                    // whether it is written to the debug log as well.
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    // Only a save that returns true is counted. A false result or
                                    // an exception leaves numberOfUpdated unchanged.
                                    numberOfUpdated += 1;
                                }
                                break;
                            // Variant queries go through the same load, mark and save steps as
                            // plain queries and use the same failure wording. The only difference
                            // is the false third argument to SaveQuery.
                            case PellalixEntityType.VariantQuery:
                                CommonQueryDefinition varQryDefinition = sourceFramework.GetQuery(fwEntity.ID);

                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    varQryDefinition.IsNew = true;
                                }

                                if (!targetFramework.SaveQuery(varQryDefinition, true, false, false))
                                {
                                    fwEntity.Message = "Could not update query " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            // Source queries follow the variant-query path exactly, including the
                            // SaveQuery arguments true, false, false.
                            case PellalixEntityType.SourceQuery:
                                CommonQueryDefinition sourceQryDefinition = sourceFramework.GetQuery(fwEntity.ID);

                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    sourceQryDefinition.IsNew = true;
                                }

                                if (!targetFramework.SaveQuery(sourceQryDefinition, true, false, false))
                                {
                                    fwEntity.Message = "Could not update query " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            // Parameter queries also follow the variant-query path, reloading from
                            // the source by ID and saving with true, false, false.
                            case PellalixEntityType.ParameterQuery:
                                CommonQueryDefinition paramQryDefinition = sourceFramework.GetQuery(fwEntity.ID);

                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    paramQryDefinition.IsNew = true;
                                }

                                if (!targetFramework.SaveQuery(paramQryDefinition, true, false, false))
                                {
                                    fwEntity.Message = "Could not update query " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            // A report is reloaded by ID from the source, flagged new if needed,
                            // and saved to the target with true as the second argument.
                            case PellalixEntityType.Report:
                                Report report = sourceFramework.GetReport(fwEntity.ID);

                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    report.IsNew = true;
                                }

                                if (!targetFramework.SaveReport(report, true))
                                {
                                    fwEntity.Message = "Could not update report " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            case PellalixEntityType.ReportContainer:
                                // The container is loaded with false as GetReportContainer's
                                // second argument before being saved to the target.
                                ReportDefinition.Containers.ReportContainer reportContainer = sourceFramework.GetReportContainer(fwEntity.ID, false);

                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    reportContainer.IsNew = true;
                                }

                                if (!targetFramework.SaveReportContainer(reportContainer, true))
                                {
                                    fwEntity.Message = "Could not update report container " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            case PellalixEntityType.Folder:
                                // Unlike the other cases, a folder is not reloaded from the
                                // source. The element itself is cast and saved, so fwEntity must
                                // be a PellalixFolder here. If the cast yields null, the next
                                // access throws and lands in the per-item catch.
                                PellalixFolder folder = fwEntity as PellalixFolder;

                                // Because the folder is the element itself, this flag stays set on
                                // the caller's object after the method returns.
                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    folder.IsNew = true;
                                }

                                // The folder's date is taken from DB1LastDate or DB2LastDate,
                                // depending on whether the two source references differ. The
                                // chosen value is written to LastSaved and also passed to
                                // SaveFolder as its second argument.
                                var oldDate = folder.DB1LastDate;

                                if (sourceProvider != sourceFramework)
                                {
                                    oldDate = folder.DB2LastDate;
                                }

                                folder.LastSaved = oldDate;
                                // The saved-by name comes from this source provider's UserName,
                                // not from the target provider.
                                folder.LastSavedBy = UserName;

                                // Only folders are saved with an explicit date argument. Every
                                // other element type here passes a boolean or option flags to its
                                // save method.
                                if (!targetFramework.SaveFolder(folder, oldDate))
                                {
                                    fwEntity.Message = "Could not update folder " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            // A menu group is reloaded from the source by ID, flagged new when the
                            // element is New, and saved with true.
                            case PellalixEntityType.MenuGroup:
                                ReportDefinition.Menu.MenuGroup menuGroup = sourceFramework.GetMenuGroup(fwEntity.ID);

                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    menuGroup.IsNew = true;
                                }

                                if (!targetFramework.SaveMenuGroup(menuGroup, true))
                                {
                                    fwEntity.Message = "Could not update menu " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            // A menu is reloaded from the source by ID and saved with true. A
                            // failure produces the same logged error form as the other types.
                            case PellalixEntityType.Menu:
                                ReportDefinition.Menu.Menu menu = sourceFramework.GetMenu(fwEntity.ID);

                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    menu.IsNew = true;
                                }

                                if (!targetFramework.SaveMenu(menu, true))
                                {
                                    fwEntity.Message = "Could not update folder " + fwEntity.Name + " (" + fwEntity.ID + ") to database  - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            // A filter is reloaded from the source by ID and saved to the target
                            // with true. Success and failure are reported on the element as in the
                            // other cases.
                            case PellalixEntityType.Filter:
                                ReportDefinition.FilterEntities.Filter filter = sourceFramework.GetFilter(fwEntity.ID);

                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    filter.IsNew = true;
                                }

                                if (!targetFramework.SaveFilter(filter, true))
                                {
                                    fwEntity.Message = "Could not update filter " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            // A context filter is reloaded from the source by ID and saved with
                            // true. Its failure message names it as a context filter.
                            case PellalixEntityType.ContextFilter:
                                ReportDefinition.FilterEntities.ContextFilter contextFilter = sourceFramework.GetContextFilter(fwEntity.ID);

                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    contextFilter.IsNew = true;
                                }

                                if (!targetFramework.SaveContextFilter(contextFilter, true))
                                {
                                    fwEntity.Message = "Could not update context filter " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            // A tile template is reloaded from the source by ID and saved with
                            // true. A null result when the element is New throws at the IsNew line
                            // and is caught.
                            case PellalixEntityType.TileTemplate:
                                TileTemplate template = sourceFramework.GetTileTemplate(fwEntity.ID);

                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    template.IsNew = true;
                                }

                                if (!targetFramework.SaveTileTemplate(template, true))
                                {
                                    fwEntity.Message = "Could not update Tile Template " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            // An image is reloaded from the source by ID and saved to the target
                            // with true.
                            case PellalixEntityType.Image:
                                ReportDefinition.Image.Image image = sourceFramework.GetImage(fwEntity.ID);

                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    image.IsNew = true;
                                }

                                if (!targetFramework.SaveImage(image, true))
                                {
                                    fwEntity.Message = "Could not update image " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            // A template group is reloaded from the source by ID. It is saved with
                            // the argument pattern true, false, true, null, unlike the single flag
                            // used by most other types.
                            case PellalixEntityType.TemplateGroup:
                                ReportDefinition.TemplateGroup.TemplateGroup templateGroup = sourceFramework.GetTemplateGroup(fwEntity.ID);

                                if (fwEntity.Status == PellalixBaseElementStatus.New)
                                {
                                    templateGroup.IsNew = true;
                                }

                                if (!targetFramework.SaveTemplateGroup(templateGroup, true, false, true, null))
                                {
                                    fwEntity.Message = "Could not update template group " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                    log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                }
                                else
                                {
                                    fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                    if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                    {
                                        log.LogDebug(fwEntity.Message);
                                    }

                                    numberOfUpdated += 1;
                                }
                                break;
                            case PellalixEntityType.HtmlTemplate:
                                // GetHtmlTemplates returns a list even when given an ID, and a
                                // copy happens only when exactly one template comes back. A null
                                // list, an empty list or more than one match saves nothing, sets
                                // no message and adds no count. In that case the element's Message
                                // keeps whatever it held before.
                                var templates = sourceFramework.GetHtmlTemplates(fwEntity.ID);

                                if (templates != null && templates.Count == 1)
                                {
                                    HtmlTemplate sourceTemplate = templates[0];

                                    if (fwEntity.Status == PellalixBaseElementStatus.New)
                                    {
                                        sourceTemplate.IsNew = true;
                                    }

                                    if (!targetFramework.SaveHtmlTemplate(sourceTemplate, true))
                                    {
                                        fwEntity.Message = "Could not update htmltemplate " + fwEntity.Name + " (" + fwEntity.ID + ") to database - " + DateTime.Now.ToString() + ".";
                                        log.LogError("Could not update " + fwEntity.EntityType.ToString() + " " + fwEntity.ID + " to database.");
                                    }
                                    else
                                    {
                                        fwEntity.Message = fwEntity.Name + " (" + fwEntity.ID + ") Updated OK - " + DateTime.Now.ToString() + ".";
                                        if (log.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug))
                                        {
                                            log.LogDebug(fwEntity.Message);
                                        }

                                        numberOfUpdated += 1;
                                    }
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged with an empty message text. Its own Message
                        // becomes the element's result, so the caller sees the raw error rather
                        // than the fixed "Could not update" wording.
                        log.LogError(ex, string.Empty);
                        fwEntity.Message = ex.Message;
                    }
                }
            }


            // When includeSystemObjects is false the method goes straight to return true.
            // Otherwise the sections run in order, and each has its own catch that sets
            // systemObjectsMessage and returns false at once. Any sections after a failure are
            // skipped, while writes already made by earlier sections and by the element loop stay
            // in the target.
            if (includeSystemObjects)
            {
                try
                {
                    // Global variables are fully replaced. Every source row is flagged new, all
                    // target variables are deleted, then the source list is saved. If
                    // SaveGlobalVariables throws after the delete, the target is left without
                    // global variables.
                    var sourcevariables = sourceFramework.GetGlobalVariables();

                    foreach (var item in sourcevariables)
                    {
                        item.IsNew = true;
                    }

                    targetFramework.DeleteGlobalVariables();
                    targetFramework.SaveGlobalVariables(sourcevariables);
                }
                catch (Exception x)
                {
                    systemObjectsMessage = "Error updating global variables: " + x.Message;
                    log.LogError("Error updating global variables.", x);
                    return false;
                }

                try
                {
                    // Colours are merged by ColorID rather than replaced. For example, with source
                    // IDs {1, 2} and target IDs {2, 3}, colour 1 is added as new, colour 2 gets
                    // the source values, and the saved list is {2, 3, 1}. Colour 3 is only removed
                    // by the later deletion section.
                    var sourcecolours = sourceFramework.GetSystemColors();
                    var targetcolours = targetFramework.GetSystemColors();

                    foreach (var item in sourcecolours)
                    {
                        // SingleOrDefault throws if the target holds two colours with the same
                        // ColorID. The catch then ends the method with the colours error message.
                        var target = targetcolours.SingleOrDefault(x => x.ColorID == item.ColorID);

                        if (target == null)
                        {
                            item.IsNew = true;
                            targetcolours.Add(item);
                        }
                        else
                        {
                            // Only these five fields are copied onto an existing target colour.
                            // Any other field keeps the target's value.
                            target.StartColor = item.StartColor;
                            target.EndColor = item.EndColor;
                            target.ColorDescription = item.ColorDescription;
                            target.LastSaved = item.LastSaved;
                            target.LastSavedBy = item.LastSavedBy;
                        }
                    }

                    targetFramework.SaveSystemColors(targetcolours);
                }
                catch (Exception x)
                {
                    systemObjectsMessage = "Error updating colors: " + x.Message;
                    log.LogError("Error updating colors.", x);
                    return false;
                }

                try
                {
                    //Note that we always need to add the palettes and palette colours in the same order because of the FK in the palette colours table!
                    var sourcePalettes = sourceFramework.GetPalettes();
                    // Both palette lists are read from the source before anything in the target is
                    // deleted.
                    var sourcePaletteColours = sourceFramework.GetPaletteColors();

                    // The target delete order, colours first and then palettes, is the reverse of
                    // the save order below.
                    targetFramework.DeletePaletteColors();
                    targetFramework.DeletePalettes();

                    foreach (var item in sourcePalettes)
                    {
                        item.IsNew = true;
                    }

                    foreach (var item in sourcePaletteColours)
                    {
                        item.IsNew = true;
                    }

                    // Palettes are saved first and palette colours second, and SavePaletteColors
                    // receives true as its second argument.
                    targetFramework.SavePalettesSimple(sourcePalettes);
                    targetFramework.SavePaletteColors(sourcePaletteColours, true);
                }
                catch (Exception x)
                {
                    systemObjectsMessage = "Error updating palettes: " + x.Message;
                    log.LogError("Error updating palettes.", x);
                    return false;
                }

                try
                {
                    // Target colours missing from the source are deleted in a section of their
                    // own, after the palettes have been replaced. The source list is read again
                    // here, and the target list is read again after the earlier SaveSystemColors
                    // call.
                    var sourcecolours = sourceFramework.GetSystemColors();

                    foreach (var target in targetFramework.GetSystemColors())
                    {
                        // Each target colour is checked against the whole source list by ColorID.
                        // A colour is deleted when no source colour carries its ID.
                        if (!sourcecolours.Any(x => x.ColorID == target.ColorID))
                        {
                            targetFramework.DeleteSystemColor(target);
                        }
                    }
                }
                catch (Exception x)
                {
                    systemObjectsMessage = "Error deleting colors: " + x.Message;
                    log.LogError("Error deleting colors.", x);
                    return false;
                }

                try
                {
                    // Here null is passed instead of an element ID. Whatever lists come back are
                    // copied wholesale: every returned target template is deleted, then every
                    // source template is saved as new.
                    var sourceTemplates = sourceFramework.GetHtmlTemplates(null);
                    var targetTemplates = targetFramework.GetHtmlTemplates(null);

                    foreach (var target in targetTemplates)
                    {
                        targetFramework.DeleteHtmlTemplate(target);
                    }

                    foreach (var item in sourceTemplates)
                    {
                        item.IsNew = true;
                        // Each template is saved on its own through the single-argument
                        // SaveHtmlTemplate overload, flagged as new first.
                        targetFramework.SaveHtmlTemplate(item);
                    }
                }
                catch (Exception x)
                {
                    systemObjectsMessage = "Error updating HtmlTemplates: " + x.Message;
                    log.LogError("Error updating HtmlTemplates.", x);
                    return false;
                }

                try
                {
                    // Configs are deleted one at a time in the target and then saved from the
                    // source with true as the second argument. Unlike most sections, IsNew is not
                    // set on them first.
                    var sourceConfigs = sourceFramework.GetConfigs();
                    var targetConfigs = targetFramework.GetConfigs();

                    foreach (var target in targetConfigs)
                    {
                        targetFramework.DeleteConfig(target);
                    }

                    foreach (var item in sourceConfigs)
                    {
                        targetFramework.SaveConfig(item, true);
                    }
                }
                catch (Exception x)
                {
                    systemObjectsMessage = "Error updating GlobalConfigs: " + x.Message;
                    log.LogError("Error updating GlobalConfigs.", x);
                    return false;
                }

                try
                {
                    // Filter groups are fully replaced. All source groups are flagged new, the
                    // target groups are deleted in one call, and the source groups are then saved
                    // one at a time. A save exception after the delete leaves the target partly
                    // filled.
                    var sourceFilterGroups = sourceFramework.GetFilterGroups();

                    foreach (var item in sourceFilterGroups)
                    {
                        item.IsNew = true;
                    }

                    targetFramework.DeleteFilterGroups();

                    foreach (var item in sourceFilterGroups)
                    {
                        targetFramework.SaveFilterGroup(item);
                    }
                }
                catch (Exception x)
                {
                    systemObjectsMessage = "Error updating FilterGroups: " + x.Message;
                    log.LogError("Error updating FilterGroups.", x);
                    return false;
                }

                try
                {
                    // Column types use the same flag, bulk-delete and per-item save sequence as
                    // filter groups.
                    var sourceColumnTypes = sourceFramework.GetColumnTypes();

                    foreach (var item in sourceColumnTypes)
                    {
                        item.IsNew = true;
                    }

                    targetFramework.DeleteColumnTypes();

                    foreach (var item in sourceColumnTypes)
                    {
                        targetFramework.SaveColumnType(item);
                    }
                }
                catch (Exception x)
                {
                    systemObjectsMessage = "Error updating ColumnTypes: " + x.Message;
                    log.LogError("Error updating ColumnTypes.", x);
                    return false;
                }

                try
                {
                    // Doc types are replaced with the same sequence: flag every source row as new,
                    // delete all target rows, then save each source row.
                    var sourceDocTypes = sourceFramework.GetDocTypes();

                    foreach (var item in sourceDocTypes)
                    {
                        item.IsNew = true;
                    }

                    targetFramework.DeleteDocTypes();

                    foreach (var item in sourceDocTypes)
                    {
                        targetFramework.SaveDocType(item);
                    }
                }
                catch (Exception x)
                {
                    systemObjectsMessage = "Error updating DocTypes: " + x.Message;
                    log.LogError("Error updating DocTypes.", x);
                    return false;
                }

                try
                {
                    // Input definitions are fetched from the source with false as the argument,
                    // flagged new, then replace all of the target's input definitions.
                    var sourceInputDefs = sourceFramework.GetInputDefinitions(false);

                    foreach (var item in sourceInputDefs)
                    {
                        item.IsNew = true;
                    }

                    targetFramework.DeleteInputDefinitions();

                    foreach (var item in sourceInputDefs)
                    {
                        targetFramework.SaveInputDefinition(item);
                    }
                }
                catch (Exception x)
                {
                    systemObjectsMessage = "Error updating InputDefinitions: " + x.Message;
                    log.LogError("Error updating InputDefinitions.", x);
                    return false;
                }

                try
                {
                    // Map presenter layers are copied by flagging all source layers as new,
                    // deleting all target layers, and saving each source layer.
                    var source = sourceFramework.GetMapPresenterLayers();

                    foreach (var item in source)
                    {
                        item.IsNew = true;
                    }

                    targetFramework.DeleteMapPresenterLayers();

                    foreach (var item in source)
                    {
                        targetFramework.SaveMapPresenterLayer(item);
                    }
                }
                catch (Exception x)
                {
                    systemObjectsMessage = "Error updating MapLayers: " + x.Message;
                    log.LogError("Error updating MapLayers.", x);
                    return false;
                }

                try
                {
                    // Only DatePicker system parameters are read, with null as the second
                    // argument, and only that type is deleted in the target. System parameters of
                    // other types in the target are left as they are.
                    var source = sourceFramework.GetSystemParameters(SysParam.SysParamType.DatePicker, null);

                    foreach (var item in source)
                    {
                        item.IsNew = true;
                    }

                    targetFramework.DeleteSystemParameters(SysParam.SysParamType.DatePicker);

                    foreach (var item in source)
                    {
                        targetFramework.SaveSystemParameter(item);
                    }
                }
                catch (Exception x)
                {
                    systemObjectsMessage = "Error updating DatePicker Setup: " + x.Message;
                    log.LogError("Error updating DatePicker Setup.", x);
                    return false;
                }

                // This success text is set only after every system section has finished. A failure
                // in any section returns before reaching this line.
                systemObjectsMessage = "SystemObjects updated OK";
            }

            // True means no system-object section failed, or that none were requested. It does not
            // mean every element was copied, so callers must check numberOfUpdated or each
            // element's Message for that.
            return true;
        }
    }
}
