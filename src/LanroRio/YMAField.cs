/*
 * Holds per-field state attached to a Windows Forms control: identifying text, integer flags and
 * codes, and the field's current value. All access goes through get/set method pairs. Only
 * SetCurrentValue does more than store a value, because it first shifts the old value aside.
 */
using System;
using System.Windows.Forms;

namespace LanroRio
{
    /// <summary>
    /// A plain holder with no checks: setters accept null strings and any integer.
    /// </summary>
    public class YMAFieldData
    {
        private Control control;
        private String controlName;
        private String tagData;
        private int validateFlag;
        private String currentValue;
        /// <summary>
        /// Assigned only by SetCurrentValue, which puts here the value it is replacing.
        /// </summary>
        private String prevValue;
        private String url;
        private int type;
        private int hotkey;
        /// <summary>
        /// Starts at 0 under both constructors, since neither one assigns it.
        /// </summary>
        private int firstVisibleColumn = 0;
        private int mandatoryFlag;
        private int executeactionkey;

        /// <summary>
        /// Leaves every field at its default: the control and all strings are null, and the
        /// integers are zero.
        /// </summary>
        public YMAFieldData()
        {
        }

        /// <summary>
        /// Sets only six fields, so the current value, previous value, URL, type and hot key keep
        /// their defaults until their setters run.
        /// </summary>
        public YMAFieldData(Control control, String controlName, String tagData, int validateFlag, int mandatoryFlag, int executeactionkey)
        {
            this.control = control;
            this.controlName = controlName;
            this.tagData = tagData;
            this.validateFlag = validateFlag;
            this.mandatoryFlag = mandatoryFlag;
            this.executeactionkey = executeactionkey;
        }

        public Control GetControl()
        {
            return control;
        }
        public void SetControl(Control control)
        {
            this.control = control;
        }
        public String GetTagData()
        {
            return tagData;
        }
        public void SetTagData(String tagData)
        {
            this.tagData = tagData;
        }
        public String GetControlName()
        {
            return controlName;
        }
        public void SetControlName(String controlName)
        {
            this.controlName = controlName;
        }
        public int GetValidateFlag()
        {
            return validateFlag;
        }
        public void SetValidateFlag(int validateFlag)
        {
            this.validateFlag = validateFlag;
        }
        public String GetCurrentValue()
        {
            return currentValue;
        }
        public void SetCurrentValue(String currentValue)
        {
            // The copy must come before the assignment, or the replaced value is lost. On the
            // first call prevValue becomes null, and setting the same value twice makes both
            // fields equal.
            this.prevValue = this.currentValue;
            this.currentValue = currentValue;
        }
        public int GetFldType()
        {
            return type;
        }
        public void SetFldType(int type)
        {
            this.type = type;
        }
        public String GetUrl()
        {
            return url;
        }
        public void SetUrl(String url)
        {
            this.url = url;
        }
        public int GetHotKey()
        {
            return this.hotkey;
        }
        public void SetHotKey(int hotkey)
        {
            this.hotkey = hotkey;
        }
        public void SetFirstVisibleColumn(int firstVisibleColumn)
        {
            this.firstVisibleColumn = firstVisibleColumn;
        }
        public int GetFirstVisibleColumn()
        {
            return this.firstVisibleColumn;
        }

        public int GetMandatoryFlag()
        {
            return mandatoryFlag;
        }

        public void SetMandatoryFlag(int mandatoryFlag)
        {
            this.mandatoryFlag = mandatoryFlag;
        }

        public int GetExecuteActionKey()
        {
            return executeactionkey;
        }

        public void SetExecuteActionKey(int executeactionkey)
        {
            this.executeactionkey = executeactionkey;
        }
    }//end of YMAFieldData

}//end of namespace LanroRio
