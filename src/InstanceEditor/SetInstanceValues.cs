/*
 * Undoable action that assigns one value to a named property across a group of instances. Execute
 * records each instance's old value before overwriting it. Undo writes those recorded values back,
 * so it restores only the instances changed by the most recent Execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYVIVEX.WPF.Gemini.Modules.UndoRedo;
using CYVIVEX.SmartModelling.UI.ViewModel;


namespace CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor
{
    public class SetInstanceValues: IUndoableAction
    {
		/// <summary>
		/// The caller's list is stored as given. Name reports its count, and Execute walks it.
		/// </summary>
		private List<IInstanceViewModel> _instances;
		private string _propertyName;
		private object _value;
        private Dictionary<CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements.InstanceViewModel, object> _oldValues = new Dictionary<CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements.InstanceViewModel,object>();

        public SetInstanceValues(List<IInstanceViewModel> instances, string propertyName, object value)
        {
            _instances = instances;
            _propertyName = propertyName;
            _value = value;
        }

        public string Name
        {
            // Example: property Width, 3 instances and value 10 give "Set [Width] of 3 instances
            // to [10]". The count includes instances that lack the property.
            get { return string.Format("Set [{0}] of {1} instances to [{2}]", _propertyName, _instances.Count, Convert.ToString(_value)); }

        }

        public void Execute()
        {
            // Clearing first lets Execute run again without Dictionary.Add throwing on instances
            // recorded by an earlier run.
            _oldValues.Clear();
            foreach(IInstanceViewModel instance in _instances)
            {
                // The cast requires each instance to be the concrete InstanceViewModel. Instances
                // without the named property are skipped and not recorded.
                CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements.PropertyViewModel property = ((CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements.InstanceViewModel)instance)[_propertyName];
                if(property != null)
                {
                    // If the same instance appears twice in the list, Add throws ArgumentException
                    // on the second occurrence.
                    _oldValues.Add(instance as CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements.InstanceViewModel, property.PropertyValue);
                    property.PropertyValue = _value;
                }
            }
        }
        public void Undo()
        {
            // Only pairs recorded by Execute are restored, so calling Undo before any Execute
            // changes nothing.
            foreach(var kp in _oldValues)
                kp.Key[_propertyName].PropertyValue = kp.Value;
        }
    }
}
