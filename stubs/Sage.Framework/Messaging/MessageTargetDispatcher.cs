// Stand-in for the message target dispatcher of the maker's messaging library (Sage.Messaging):
// binds a target object's instance method, found by name with the signature
// (string messageXml, object attachment), to a message ID on a message board.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sage.Messaging
{
    public interface IMessageTargetDispatcher
    {
        void RegisterMessageTargetDelegate(string messageId, object target, string methodName);
        void RegisterMessageTargetWithReturnDelegate(string messageId, object target, string methodName);
        void UnRegisterAll();
    }

    public interface IMessageTargetDispatcherProvider
    {
        IMessageTargetDispatcher MessageTargetDispatcher { get; }
    }

    /// <summary>The dispatchers an application keeps (the desktop only resolves and holds it).</summary>
    public interface IMessageTargetDispatchers
    {
    }

    public class MessageTargetDispatchers : IMessageTargetDispatchers
    {
    }

    public class MessageTargetDispatcher : IMessageTargetDispatcher, IDisposable
    {
        private readonly MessageBoard _board;
        private readonly List<KeyValuePair<string, MessageTarget>> _registered = new List<KeyValuePair<string, MessageTarget>>();

        public MessageTargetDispatcher(IMessageBoard board)
        {
            _board = board as MessageBoard;
            if (_board == null)
            {
                throw new ArgumentException("Targets can only be registered on a MessageBoard.", "board");
            }
        }

        public void RegisterMessageTargetDelegate(string messageId, object target, string methodName)
        {
            Action<string, object> method = (Action<string, object>)Delegate.CreateDelegate(typeof(Action<string, object>), target, FindTarget(target, methodName, typeof(void)));
            Register(messageId, delegate(string xml, object attachment)
            {
                method(xml, attachment);
                return null;
            });
        }

        public void RegisterMessageTargetWithReturnDelegate(string messageId, object target, string methodName)
        {
            Register(messageId, (MessageTarget)Delegate.CreateDelegate(typeof(MessageTarget), target, FindTarget(target, methodName, typeof(string))));
        }

        public void UnRegisterAll()
        {
            foreach (KeyValuePair<string, MessageTarget> pair in _registered)
            {
                _board.Unregister(pair.Key, pair.Value);
            }
            _registered.Clear();
        }

        public void Dispose()
        {
            UnRegisterAll();
        }

        private void Register(string messageId, MessageTarget target)
        {
            _board.Register(messageId, target);
            _registered.Add(new KeyValuePair<string, MessageTarget>(messageId, target));
        }

        private static MethodInfo FindTarget(object target, string methodName, Type returnType)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            MethodInfo method = null;
            for (Type type = target.GetType(); method == null && type != null; type = type.BaseType)
            {
                method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new[] { typeof(string), typeof(object) }, null);
            }
            if (method == null || method.ReturnType != returnType)
            {
                throw new MissingMethodException(target.GetType().FullName, methodName);
            }
            return method;
        }
    }
}
