using System;

namespace Connect.Startup.ViewModels
{
	class InjectAttribute : Attribute
	{
	}
}
