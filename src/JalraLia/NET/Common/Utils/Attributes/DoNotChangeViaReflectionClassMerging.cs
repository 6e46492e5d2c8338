namespace JalraLia.NET.Common.Utils.Attributes
{
    using System;

    /// <summary>
    /// Свойство с этим атрибутом не копируется при слиянии объектов через ReflectionHelper
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DoNotChangeViaReflectionClassMerging : Attribute
    {
    }
}
