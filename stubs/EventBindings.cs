// Stand-in for the event binding service that a forms designer IDE gives its designers: it
// names handler methods and keeps, for each component, the handler bound to each event. It
// writes no code; ShowCode records the method that an IDE would show.
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Cylerio.NETXP.Stubs
{
	public class EventBindings : IEventBindingService
	{
		/// <summary>Handler names by component and event name.</summary>
		Hashtable handlers = new Hashtable();

		/// <summary>The handler that ShowCode was last asked to show.</summary>
		public string Shown;

		public string CreateUniqueMethodName(IComponent component, EventDescriptor e)
		{
			string name = component.Site.Name + "_" + e.Name;
			string unique = name;
			for(int i = 1; handlers.ContainsValue(unique); i++)
				unique = name + i;
			return unique;
		}

		static string Key(object component, EventDescriptor e)
		{
			return ((IComponent)component).Site.Name + "." + e.Name;
		}

		public PropertyDescriptor GetEventProperty(EventDescriptor e)
		{
			return new EventProperty(this, e);
		}

		public bool ShowCode(IComponent component, EventDescriptor e)
		{
			Shown = (string)handlers[Key(component, e)];
			return Shown!=null;
		}

		public ICollection GetCompatibleMethods(EventDescriptor e) { throw new NotSupportedException(); }
		public EventDescriptor GetEvent(PropertyDescriptor property) { throw new NotSupportedException(); }
		public PropertyDescriptorCollection GetEventProperties(EventDescriptorCollection events) { throw new NotSupportedException(); }
		public bool ShowCode() { throw new NotSupportedException(); }
		public bool ShowCode(int lineNumber) { throw new NotSupportedException(); }

		/// <summary>
		/// The property under which an event's handler name is kept.
		/// </summary>
		class EventProperty : PropertyDescriptor
		{
			EventBindings service;
			EventDescriptor e;

			public EventProperty(EventBindings service, EventDescriptor e) : base(e.Name, null)
			{
				this.service = service;
				this.e = e;
			}

			public override object GetValue(object component)
			{
				return service.handlers[Key(component, e)];
			}

			public override void SetValue(object component, object value)
			{
				service.handlers[Key(component, e)] = value;
			}

			public override Type ComponentType { get { return e.ComponentType; } }
			public override Type PropertyType { get { return typeof(string); } }
			public override bool IsReadOnly { get { return false; } }
			public override bool CanResetValue(object component) { return false; }
			public override void ResetValue(object component) { }
			public override bool ShouldSerializeValue(object component) { return false; }
		}
	}
}
