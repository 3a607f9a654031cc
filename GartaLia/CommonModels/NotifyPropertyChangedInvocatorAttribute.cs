/*
 * Defines an internal attribute type that carries no data or behaviour.
 */
using System;

namespace GartaLia.CommonModels
{
    class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute()
        {
        }

    }
}
