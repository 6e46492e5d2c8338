namespace JalraLia.NET.Common.Utils.Attributes
{
    using System;

    /// <summary>
    /// Атрибут, который указывает на то, что изменения этого свойства не нужно отслеживать в модели
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DoNotTrackChangesInModel : Attribute
    {
    }
}
