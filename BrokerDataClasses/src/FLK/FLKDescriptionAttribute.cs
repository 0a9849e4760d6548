using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Описание проверки ФЛК: имя, краткое описание и текст сообщения.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class FLKDescriptionAttribute : Attribute
    {
        public FLKDescriptionAttribute(string name, string caption, string description)
        {
            Name = name;
            Caption = caption;
            Description = description;
        }

        public string Name { get; }

        public string Caption { get; }

        public string Description { get; }
    }
}
