/*
 * Declares a single asynchronous start step whose result is a bool.
 */
namespace Obviria.Maui;

internal interface IStartable
{
    Task<bool> SuperStart();
}
