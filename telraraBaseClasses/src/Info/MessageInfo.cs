/*
 * Defines the numeric codes shared across the framework: message kinds, message priority levels,
 * query result states and query operation codes. Every member has an explicit number, so adding or
 * reordering members changes no stored or exchanged value. QueryCode values are plain ints after a
 * cast, which fits IQuery.OperationCode and IExecutor.getOperationCodes.
 */
namespace telrara.Info
{
    /// <summary>
    /// Values run from 1 to 20 with no gaps, and there is no zero member, so default(MessageCode)
    /// names no message kind.
    /// </summary>
    public enum MessageCode
    {
        QUERY = 1,
        UPDATE_ALL_VIEWS = 2,
        CURSOR_CHANGED = 3,
        OBJECT_PROPERTY_CHANGED = 4,
        UPDATE_PROPERTY_VIEW = 5,
        EXPAND_ALL_TREE_VIEW_ITEMS = 6,
        COLLAPSE_ALL_TREE_VIEW_ITEMS = 7,
        SORT_TREE_VIEW_ITEMS = 8,
        PROJECT_OPEN_FINISHED = 9,
        PROJECT_SAVE_FINISHED = 10,
        EXECUTE_INSTRUMENT_FUNCTION = 11,
        UPDATE_STATE_INSTRUMENT = 12,
        SHOW_PROGRESS = 13,

        LONG_OPERATION_LIVE_MESSAGE = 14,

        LOG_VIEW_MESSAGE = 15,
        LOG_LAST_STRING_MESSAGE = 16,
        LOG_VIEW_COMMAND = 17,
        LOG_VIEW_SET_DIALOG_TITLE = 18,

        /// <summary>
        /// Asks the views to drop their selection (sent before a project is saved, created or an
        /// object is deleted).
        /// </summary>
        OBJECT_CLEAR_SELECTION = 19,

        /// <summary>
        /// Asks the views to reselect after an object was renamed by the user.
        /// </summary>
        SELECT_OBJECTS_CHILD = 20,

    }

    /// <summary>
    /// The levels are ordered from 0 (info) to 3 (critical error). A numeric test such as priority
    /// &gt;= MESSAGE_PRIORITY_NON_CRITICAL_ERROR therefore selects both error levels, 2 and 3.
    /// </summary>
    public enum MessagePriority {
        MESSAGE_PRIORITY_INFO = 0,
        MESSAGE_PRIORITY_WARNING = 1, 
        MESSAGE_PRIORITY_NON_CRITICAL_ERROR = 2, 
        MESSAGE_PRIORITY_CRITICAL_ERROR = 3,

        // Other names used for the same levels.
        Normal = MESSAGE_PRIORITY_INFO,
        Medium = MESSAGE_PRIORITY_WARNING,
        /// <summary>
        /// High and prHight both equal 2, the same value as MESSAGE_PRIORITY_NON_CRITICAL_ERROR.
        /// Enum.ToString on 2 may return any of these names, so code should compare values, not
        /// names.
        /// </summary>
        High = MESSAGE_PRIORITY_NON_CRITICAL_ERROR,
        prHight = MESSAGE_PRIORITY_NON_CRITICAL_ERROR, };

    /// <summary>
    /// RESULT_UNKNOWN is 0, which is also the default of an unset ResultCode field. A query whose
    /// result is never assigned therefore reads as unknown, not as success or failure.
    /// </summary>
    public enum ResultCode
    {
        RESULT_UNKNOWN = 0,
        RESULT_SUCCESS = 1,
        RESULT_FAILURE = 2,
    };

    /// <summary>
    /// Codes run from 1 to 31 without gaps, and there is no zero member. An IQuery whose
    /// OperationCode is left at 0 therefore matches no QueryCode.
    /// </summary>
    public enum QueryCode
    {
        CREATE_OBJECT = 1,
        NEW_PROJECT = 2,
        CLEAR_MODEL = 3,
        CREATE_DEFAULT_OBJECTS = 4,
        GET_COMPONENT_BY_NAME = 5,

        ADD_DATA_RECORD = 6,
        ADD_DATA_RECORDS = 7,
        GET_RECORDS = 8,
        CHECK_EXIST_RECORDS = 9,
        REMOVE_ALL_RECORDS = 10,
        SET_CURRENT_OBJECT = 11,
        GET_CURRENT_OBJECT = 12,
        DELETE_OBJECT = 13,
        SAVE_PROJECT = 14,
        SAVE_PROJECT_TO_STREAM = 15,
        SAVE_AS_PROJECT = 16,
        OPEN_PROJECT = 17,
        RESTORE_POINTERS = 18,
        GET_RELATIVE_TIME_VALUE_GREATER = 19,
        GET_RELATIVE_TIME_VALUE_LOWER = 20,
        LOCALIZE_WINDOW = 21,

        EXECUTE_AFTER_LOAD = 22,
        CHECK_MODEL_CHANGES_SAVED = 23,
        GET_ALL_DATA = 24,
        SET_ALL_DATA = 25,
        DUBLICATE_DATA_SECTION = 26,
        SET_CURSOR_TO_DEFAULT_OBJECT = 27,
        REMOVE_RECORDS = 28,

        SET_LONG_OPERATION_START = 29,
        SET_LONG_OPERATION_END = 30,

        CHECK_UPDATES = 31,
    };
}
