/*
 * Merges several instances into one instance-like view model with one property entry per distinct
 * property name. The constructor walks every property of every instance. The first time a name
 * appears, a MultiPropertyViewModel is created from that property. Later occurrences of the name
 * add their instance to the existing entry. DisplayText then reports how many instances were
 * given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;
using CYVIVEX.SmartModelling.UI.ViewModel;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor.ViewModels
{
    public class MultiInstanceViewModel:ExtendedPropertyChangedBase, IInstanceViewModel
    {
		private BindableCollection<PropertyViewModel> _properties;
		private string _displayText;
        public MultiInstanceViewModel(List<IInstanceViewModel> instances)
        {
            UpdateProperties(instances);
        }

        private void UpdateProperties(List<IInstanceViewModel> instances)
        {
            foreach(IInstanceViewModel instance in instances)
            {
                foreach(PropertyViewModel property in instance.Properties)
                {
                    // Properties are matched by name only. The search is linear, so building the
                    // entries grows with instances × properties × distinct names.
                    PropertyViewModel multiProp = this.Properties.FirstOrDefault(a => a.Name == property.Name);
                    if(multiProp == null)
                    {
                        // The new entry starts with the value of this property's SmartModel and
                        // registers this instance as its first member.
                        MultiPropertyViewModel newProp = new MultiPropertyViewModel(instance, property.SmartModel, property.Worksheet);
                        this.Properties.Add(newProp);
                    }
                    else
                        ((MultiPropertyViewModel)multiProp).AddInstance(instance);
                }
            }

            // Example: three instances give "3 instances". An empty list gives "0 instances" and
            // no properties.
            DisplayText = String.Format("{0} instances", instances.Count);
        }
		public BindableCollection<PropertyViewModel> Properties
		{
			// Created lazily on first access.
			get { return _properties ?? (_properties = new BindableCollection<PropertyViewModel>()); }
		}

        /// <summary>
        /// A text defining the instance in editor dialogue
        /// </summary>
		public string DisplayText
		{
			get { return _displayText; }
			set
			{
				_displayText = value;
				NotifyOfPropertyChange(()=>DisplayText);
			}
		}
    }
}
