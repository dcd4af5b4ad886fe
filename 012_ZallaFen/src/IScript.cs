/*
 * Declares a contract for running one action against any supplied object.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization.Json;

using Microsoft.CSharp;

namespace ZallaFen
{
	public interface IScript
	{
		void Execute(Object obj);
	}
}
