/*
 * Property view model that stands for one named property across several instances. When all
 * instances agree, it shows that shared value. When any instance differs, it shows a placeholder:
 * the default of the value's type for value types, otherwise the string "...". Assigning
 * PropertyValue pushes the new value to every instance through a SetInstanceValues action run by
 * the active document's undo/redo manager, so the change can be undone.
 */
using System;
using System.Collections.Generic;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;
using CYVIVEX.SmartModelling.UI.ViewModel;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.UI.Modules.Worksheet.ViewModels;
using CYVIVEX.SmartModelling.UI.Modules.Pickers;
using CYVIVEX.SmartModelling.Common;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor.ViewModels
{
    public class MultiPropertyViewModel : PropertyViewModel
    {
		private List<IInstanceViewModel> _instances;
        /// <summary>
        /// Null means there is no merged value, and the getter then falls back to the base property
        /// value.
        /// </summary>
        private object _value = null;

        #region Constructor
        public MultiPropertyViewModel(IInstanceViewModel instance, SMProperty property, WorksheetViewModel worksheet)
            : base(Source.MultiObject, null, property, worksheet)
        {
            // Seeded from the first instance's property, so instances added later are compared
            // against it.
            _value = property.PropertyValue;
            AddInstance(instance);
        }
        #endregion

        #region Overrides
        public override object PropertyValue
        {
            get
            {
                if (_value != null)
                    return _value;
                else
                    return base.PropertyValue;
            }
            set
            {
                _value = value;
                NotifyOfPropertyChange(() => PropertyValue);
                // The action is built with this entry's Name, so only instances that have a
                // property with that name are changed. The shell must have an active item that
                // provides the undo/redo manager.
                SetInstanceValues();
            }
        }
        #endregion

        private void SetInstanceValues()
        {
            var undoService = Caliburn.Micro.IoC.Get<WPF.Gemini.Framework.Services.IShell>().ActiveItem.UndoRedoManager;
            undoService.ExecuteAction(new SetInstanceValues(Instances, Name, _value));
        }

        internal void AddInstance(IInstanceViewModel instance)
        {
            Instances.Add(instance);
            // All instances are re-checked each time one is added, so a mismatch found at any
            // point turns the value into the placeholder.
            GetInstanceValues();
        }

        private void GetInstanceValues()
        {
            // val keeps the value from before the loop, so every instance is compared with the
            // same reference value even after _value has been replaced.
            object val = _value;
            foreach (IInstanceViewModel instance in Instances)
            {
                PropertyViewModel prop = ((CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements.InstanceViewModel)instance)[Name];
                // A null value on an instance never counts as a difference.
                if(prop!=null && prop.PropertyValue!=null && !(prop.PropertyValue.Equals(val)))
                {
                    if(_value !=null)
                    {
                        Type t = _value.GetType();
                        // Example: if two instances hold 5 and 7 for an int property, val is 5,
                        // the second instance differs, and _value becomes 0. For a string property
                        // it becomes "...".
                        if (t.IsValueType)
                            _value = Activator.CreateInstance(t);
                        else
                            _value ="...";
                    }
                    else
                        _value ="...";

                    NotifyOfPropertyChange(()=>PropertyValue);
                }
            }
        }

        #region Properties
		internal List<IInstanceViewModel> Instances
		{
			// Created lazily on first access.
			get { return _instances ?? (_instances = new List<IInstanceViewModel>()); }
		}
        #endregion
    }
}
