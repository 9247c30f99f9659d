// Stand-in for strange IoC: marks a property that the context's injector fills.
using System;

[AttributeUsage(AttributeTargets.Property)]
public class Inject : Attribute
{
}
