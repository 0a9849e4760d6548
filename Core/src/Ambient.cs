using System;
using System.Threading;

namespace Core
{
	/// <summary>
	/// Значение, действующее на время блока using (в том числе в вызываемом из блока коде):
	/// using (Ambient.Slot&lt;T&gt;.Begin(value)) { ... Ambient.Slot&lt;T&gt;.TryGet(out value) ... }.
	/// Вложенный блок перекрывает внешний до своего окончания.
	/// </summary>
	public static class Ambient
	{
		public static class Slot<T>
		{
			private sealed class Node
			{
				public T Value;
				public Node Parent;
			}

			private sealed class Scope : IDisposable
			{
				private Node fNode;

				public Scope(Node node)
				{
					fNode = node;
				}

				public void Dispose()
				{
					if (fNode != null && Current.Value == fNode)
						Current.Value = fNode.Parent;
					fNode = null;
				}
			}

			private static readonly AsyncLocal<Node> Current = new AsyncLocal<Node>();

			public static IDisposable Begin(T value)
			{
				Node node = new Node { Value = value, Parent = Current.Value };
				Current.Value = node;
				return new Scope(node);
			}

			public static bool TryGet(out T value)
			{
				Node node = Current.Value;
				value = node != null ? node.Value : default(T);
				return node != null;
			}
		}
	}
}
