/*
 * Declares shared JSON mapping types: a condition enum, a struct describing a mapped member, and
 * delegate signatures for importing values, exporting objects to a JsonWriter, and creating
 * IJsonWrapper instances.
 */
using System;
using System.Reflection;
using LitJson;


namespace AnyThinkAds.ThirdParty.LitJson
{
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }


    internal struct PropertyMetadata {
        public MemberInfo Info;
        public bool       IsField;
        public Type       Type;
    }


    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    /// <summary>
    /// Non-generic counterparts of the public delegates above, taking and returning object and
    /// visible only inside this assembly.
    /// </summary>
    internal delegate object ImporterFunc(object input);
    internal delegate void ExporterFunc(object obj, JsonWriter writer);
    public delegate IJsonWrapper WrapperFactory ();
}
