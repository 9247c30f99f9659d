// Stand-in for strange IoC: marks a method the injector calls once the object's properties are filled.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class PostConstruct : Attribute
{
}
