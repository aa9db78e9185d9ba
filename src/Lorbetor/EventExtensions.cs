/*
 * Wraps an event found by reflection in a RuntimeEvent, binding the event's add and remove
 * accessors to one object.
 */
using System;
using System.Diagnostics.Contracts;
using System.Reflection;
using System.Security.Permissions;

namespace Lorbetor
{
    public static class EventExtensions
    {
        [ReflectionPermission(SecurityAction.Assert, RestrictedMemberAccess = true)]
        public static RuntimeEvent GetRuntime(this EventInfo info, object source)
        {
            Contract.Requires<ArgumentNullException>(info != null);
            var name = info.Name;
            var handlerType = info.EventHandlerType;
            var add = info.GetAddMethod();
            var remove = info.GetRemoveMethod();
            // The handler type is known only at run time, so both closed generic types, and the
            // matching constructor, are built through reflection.
            var runtimeType = typeof (RuntimeEvent<>).MakeGenericType(handlerType);
            var actionType = typeof (Action<>).MakeGenericType(handlerType);
            // Each accessor takes one handler and returns nothing, which matches Action of the
            // handler type. Binding to source attaches handlers to that instance.
            var addAction = add.CreateDelegate(actionType, source);
            var removeAction = remove.CreateDelegate(actionType, source);
            var constructor = runtimeType.GetConstructor(new[] {actionType, actionType, typeof(string)});
            return (RuntimeEvent) constructor.Invoke(new object[] { addAction, removeAction, name });
        }
    }
}
