// Stand-in for the Transitions library (Transition, TransitionType_EaseInEaseOut): no animation here,
// run() sets each property to its end value and then raises TransitionCompletedEvent.
using System;
using System.Collections.Generic;

namespace Transitions
{
    public class TransitionType_EaseInEaseOut
    {
        public TransitionType_EaseInEaseOut(int iTransitionTime) { }
    }

    public class Transition
    {
        public class Args : EventArgs { }

        private readonly List<Tuple<object, string, object>> properties = new List<Tuple<object, string, object>>();

        public event EventHandler<Args> TransitionCompletedEvent;

        public Transition(TransitionType_EaseInEaseOut transitionMethod) { }

        public void add(object target, string strPropertyName, object destinationValue) =>
            properties.Add(Tuple.Create(target, strPropertyName, destinationValue));

        public void run()
        {
            foreach (var p in properties)
                p.Item1.GetType().GetProperty(p.Item2).SetValue(p.Item1, p.Item3, null);
            TransitionCompletedEvent?.Invoke(this, new Args());
        }
    }
}
