// Stand-in for UnityEngine.Behaviour (engine): a component that can be enabled; a script gets OnEnable/OnDisable.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get
			{
				return m_Enabled;
			}
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb != null)
				{
					mb.Refresh();
				}
			}
		}
	}
}
