// Stand-in for the report library's designer host (DevExpress.XtraReports.UserDesigner.Native):
// the container that owns a report and its components while it is designed, with its services.
using System;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design;

namespace DevExpress.XtraReports.UserDesigner.Native
{
    public class XRDesignerHost : IDesignerHost, IDisposable
    {
        readonly ServiceContainer services = new ServiceContainer();
        readonly Container container = new Container();

        public XRDesignerHost()
        {
            services.AddService(typeof(IDesignerHost), this);
        }

        public IContainer Container { get { return container; } }
        public bool InTransaction { get { return false; } }
        public bool Loading { get { return false; } }

        public IComponent RootComponent
        {
            get { return container.Components.Count > 0 ? container.Components[0] : null; }
        }

        public string RootComponentClassName
        {
            get { return RootComponent == null ? null : RootComponent.GetType().FullName; }
        }

        public string TransactionDescription { get { return null; } }

        public event EventHandler Activated { add { } remove { } }
        public event EventHandler Deactivated { add { } remove { } }
        public event EventHandler LoadComplete { add { } remove { } }
        public event DesignerTransactionCloseEventHandler TransactionClosed { add { } remove { } }
        public event DesignerTransactionCloseEventHandler TransactionClosing { add { } remove { } }
        public event EventHandler TransactionOpened { add { } remove { } }
        public event EventHandler TransactionOpening { add { } remove { } }

        public void Activate()
        {
        }

        public IComponent CreateComponent(Type componentClass)
        {
            return CreateComponent(componentClass, null);
        }

        public IComponent CreateComponent(Type componentClass, string name)
        {
            IComponent component = (IComponent)Activator.CreateInstance(componentClass);
            container.Add(component, name);
            return component;
        }

        public DesignerTransaction CreateTransaction()
        {
            throw new NotSupportedException();
        }

        public DesignerTransaction CreateTransaction(string description)
        {
            throw new NotSupportedException();
        }

        public void DestroyComponent(IComponent component)
        {
            container.Remove(component);
            component.Dispose();
        }

        public IDesigner GetDesigner(IComponent component)
        {
            return null;
        }

        public Type GetType(string typeName)
        {
            return Type.GetType(typeName);
        }

        public void AddService(Type serviceType, object serviceInstance)
        {
            services.AddService(serviceType, serviceInstance);
        }

        public void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            services.AddService(serviceType, serviceInstance, promote);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            services.AddService(serviceType, callback);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            services.AddService(serviceType, callback, promote);
        }

        public void RemoveService(Type serviceType)
        {
            services.RemoveService(serviceType);
        }

        public void RemoveService(Type serviceType, bool promote)
        {
            services.RemoveService(serviceType, promote);
        }

        public object GetService(Type serviceType)
        {
            return services.GetService(serviceType);
        }

        /// <summary>The components stay with their owners; only the host lets go of them.</summary>
        public void Dispose()
        {
            foreach (IComponent c in new ArrayList(container.Components))
                container.Remove(c);
            services.Dispose();
        }
    }
}
