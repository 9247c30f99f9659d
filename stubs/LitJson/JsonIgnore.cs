// Stand-in for LitJson: marks a field or property that JsonMapper leaves out.
using System;

namespace LitJson
{
	public class JsonIgnore : Attribute
	{
	}
}
