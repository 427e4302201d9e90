/*
 * Argument exception that carries a status code and takes that code's message as its own,
 * optionally naming the argument.
 */
using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

public class MethodCallArgumentException : ArgumentException
{
	public StatusCode Error { get; }

	public MethodCallArgumentException(string argumentName, StatusCode error)
		: base(error.Message, argumentName)
	{
		Error = error;
	}

	public MethodCallArgumentException(StatusCode error)
		: base(error.Message)
	{
		Error = error;
	}
}
