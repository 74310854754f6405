namespace Newtonsoft.Json.Serialization
{
    public interface IValueProvider
    {
        /// <summary>
        /// Target comes first, then the value to assign.
        /// </summary>
        void SetValue(object target, object value);
        object GetValue(object target);
    }
}
