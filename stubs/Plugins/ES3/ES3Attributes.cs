// Stands in for Easy Save 3's member attributes: [ES3Serializable] saves a non-public member, [ES3NonSerializable] skips one.
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ES3SerializableAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ES3NonSerializableAttribute : Attribute { }
