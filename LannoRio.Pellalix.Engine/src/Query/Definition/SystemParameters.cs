/*
 * Supplies the fixed catalogue of built-in parameters that a query can reference by their <<NAME>>
 * tokens. Each read of SystemParameterList builds a fresh list through CreateSystemParam.
 * CreateSystemParam sets the identity fields, marks each parameter as a system parameter and sorts
 * it into the coordinate, operations-action or e-mail group by name prefix. Because nothing is
 * cached, callers may edit the returned parameters without affecting later reads, at the cost of
 * rebuilding 33 objects on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LannoRio.Pellalix.Engine.Query.Definition
{
    public static class SystemParameters
    {
        /// <summary>
        /// The list holds 33 entries. By the prefix rules in CreateSystemParam, 6 are coordinate, 7
        /// are operations-action and 3 are e-mail parameters, and the remaining 17 carry no group
        /// flag. Several descriptions join two sentences with Environment.NewLine, so their text
        /// contains a platform line break.
        /// </summary>
        public static List<Parameter> SystemParameterList
        {
            get
            {
                // Every name already carries the << and >> markers, so the Caption getter adds
                // nothing and the prefix tests in CreateSystemParam can match on the leading "<<".
                return new List<Parameter>
                {
                    CreateSystemParam("<<ORDER_BY>>","Returns the current order by."),
                    CreateSystemParam("<<ORDER_TYPE>>","Returns the current order type."),
                    CreateSystemParam("<<SELF>>","Returns the current user name."),
                    CreateSystemParam("<<SELF_FRIENDLY>>","Returns the user friendly current user name."),
                    CreateSystemParam("<<Today>>","Returns the current day."),
                    CreateSystemParam("<<FRAMEWORK_ROLES>>","Returns the current user's framework roles."),
                    CreateSystemParam("<<CUBE_ROLE>>","Returns the current user's cube role."),
                    CreateSystemParam("<<CONNECTION_STRING_CUSTOM_DATA>>","Returns the current user's customdata-string as present in the connection string."),
                    CreateSystemParam("<<ACTOR_UNIQUE_NAME>>","Returns the current actor's UniqueName."),
                    CreateSystemParam("<<ORG_UNIQUE_NAME>>","Returns the current user's org UniqueName."),
                    CreateSystemParam("<<ORG_UNIQUE_NAMES>>","Returns the current user's Organizational UniqueNames. If the user has only one organizational unit, this parameter returns the same as ORG_UNIQUE_NAME. If more than one, this is a comma separeted list of UniqueNames."),
                    CreateSystemParam("<<USER_LANGUAGE>>","Returns the current user language."),
                    CreateSystemParam("<<SELECTED_ALTERNATIVE_AXIS_X>>","Returns the ID for the currently selected X-Axis."),
                    CreateSystemParam("<<SELECTED_ALTERNATIVE_AXIS_Y>>","Returns the ID for the currently selected Y-Axis."),
                    CreateSystemParam("<<EXECUTING_ACTOR_UNIQUENAME>>","The UniqueName of the executing actor of an Operations Action." + System.Environment.NewLine + "Only applicable when the report opens because a user clicked an \"OpenReport\"-action."),
                    CreateSystemParam("<<EXECUTING_ACTOR_KEY>>", "The Key of the executing actor of an Operations Action. The Key is typically used in SQL-reports." +
                                                                System.Environment.NewLine + "Only applicable when the report opens because a user clicked an \"OpenReport\"-action."),
                    CreateSystemParam("<<EXECUTING_ACTOR_CAPTION>>","The Caption of the executing actor of an Operations Action." + System.Environment.NewLine + "Only applicable when the report opens because a user clicked an \"OpenReport\"-action."),
                    CreateSystemParam("<<ACTOR_EXECUTING_ON_UNIQUENAME>>","The UniqueName of the targeting actor of an Operations Action. This is the actor that the task is being executed on." + System.Environment.NewLine + "Only applicable when the report opens because a user clicked an \"OpenReport\"-action."),
                    CreateSystemParam("<<ACTOR_EXECUTING_ON_KEY>>","The Key of the targeting actor of an Operations Action. This is the actor that the task is being executed on." + System.Environment.NewLine + "The Key is typically used in SQL-reports. Only applicable when the report opens because a user clicked an \"OpenReport\"-action."),
                    CreateSystemParam("<<ACTOR_EXECUTING_ON_CAPTION>>","The Caption of the targeting actor of an Operations Action. This is the actor that the task is being executed on." + System.Environment.NewLine + "Only applicable when the report opens because a user clicked an \"OpenReport\"-action."),
                    CreateSystemParam("<<TASK_TAGS>>","Tags currently present on the Task." + System.Environment.NewLine + "Only applicable when the report opens because a user clicked an \"OpenReport\"-action."),
                    CreateSystemParam("<<COORDINATE_FILTER_X_UNIQUENAME>>","This value will contain the UniqueName (tuple) for the column that was clicked."),
                    CreateSystemParam("<<COORDINATE_FILTER_X_CAPTION>>","This value will contain the caption of the column that was clicked."),
                    CreateSystemParam("<<COORDINATE_FILTER_Y_UNIQUENAME>>","This value will contain the UniqueName (tuple) for the row that was clicked."),
                    CreateSystemParam("<<COORDINATE_FILTER_Y_CAPTION>>","This value will contain the caption of the row that was clicked."),
                    CreateSystemParam("<<COORDINATE_ORIGIN_VALUE>>","This value will contain the VALUE of the cell that was clicked."),
                    CreateSystemParam("<<COORDINATE_ORIGIN_FORMATTEDVALUE>>","This value will contain the FORMATTED VALUE of the cell that was clicked."),
                    CreateSystemParam("<<EMAIL_PARAM_1>>","This value will contain the value of parameter 1 in Subscription admin settings."),
                    CreateSystemParam("<<EMAIL_PARAM_2>>","This value will contain the value of parameter 2 in Subscription admin settings."),
                    CreateSystemParam("<<EMAIL_PARAM_3>>","This value will contain the value of parameter 3 in Subscription admin settings."),
                    CreateSystemParam("<<STORES_BEING_FOLLOWED>>","Returns a set with the stores that the executing actor is currently following."),
                    CreateSystemParam("<<DEVICE_TYPE>>","Returns the Device type that Pellalix is running (Web, Tablet or Mobile)."),
                    CreateSystemParam("<<SCANNED_BARCODE>>","Scanned barcode from device / camera")
                };
            }
        }

        /// <summary>
        /// Builds one system parameter from a marker-wrapped token and its description text.
        /// </summary>
        private static Parameter CreateSystemParam(string name, string description)
        {
            Parameter ret = new Parameter();
            ret.UniqueName = name;
            // Assigning Caption also sets UniqueName, Expression and Name to the same token. The
            // UniqueName assignment above is therefore overwritten with an equal value, and the
            // Name assignment below finds no change and raises no notification.
            ret.Caption = name;
            ret.Description = description;
            ret.IsSystemParameter = true;
            ret.Name = name;
            // Prefix tests run in order and the first match wins, so at most one group flag is
            // set. The prefixes are narrow: "<<ACTOR_UNIQUE_NAME>>" does not start with
            // "<<ACTOR_EXECUTING" and gets no flag, while "<<TASK_TAGS>>" counts as an
            // operations-action parameter.
            if (ret.Name.StartsWith("<<COORDINATE_"))
            {
                ret.IsCoordinateParameter = true;
            }
            else if (ret.Name.StartsWith("<<EXECUTING_ACTOR") || ret.Name.StartsWith("<<ACTOR_EXECUTING") || ret.Name.StartsWith("<<TASK"))
            {
                ret.IsOperationsActionParameter = true;
            }
            else if (ret.Name.StartsWith("<<EMAIL"))
            {
                ret.IsEmailParameter = true;
            }
            // Flags not set here keep their default of false.
            return ret;
        }

    }
}
