/*
 * Supplies a type-descriptor context for one property. It bundles the property's descriptor, the
 * object that owns it and a service provider given at construction, and passes every GetService
 * request on to that provider.
 */
using System;
using System.ComponentModel;

namespace Pelvira.Controls.BranelorPropertyGrid.Secondary
{
    /// <summary>
    /// Хелпер, транслирует время выполнения для свойства
    /// </summary>
    class BranelorTypeDescriptorContext : ITypeDescriptorContext,IServiceProvider
    {
        private PropertyDescriptor _property;
        private BranelorServiceProviderClass _service;
        private Object _propertyOwner;

        public BranelorTypeDescriptorContext(PropertyDescriptor property, BranelorServiceProviderClass service, Object propertyOwner)
        {
            this._property = property;
            this._service = service;
            this._propertyOwner = propertyOwner;
        }

        public object GetService(Type serviceType)
        {
            return this._service.GetService(serviceType);
        }

        /// <summary>
        /// Change notifications are not acted on, and OnComponentChanging returns false on every
        /// call.
        /// </summary>
        public void OnComponentChanged()
        {
        }

        public bool OnComponentChanging()
        {
            return false;
        }

        public IContainer Container
        {
            // Each read builds a new, empty Container, so nothing added to it is kept between
            // reads.
            get { return new Container(); }
        }

        public object Instance
        {
            get { return _propertyOwner; }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get { return _property; }
        }
    }
}
