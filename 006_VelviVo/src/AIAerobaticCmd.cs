/// <summary>
/// Pairs a maneuver type with a float ratio. The one-argument constructor leaves the ratio at zero,
/// and ToString prints both values.
/// </summary>
public class AIAerobaticCmd
{
	// 当前动作类型
	public AIAerobaticType command;
	
	// 当前动作衰减比例
	public float         prop;	
	 
	public AIAerobaticCmd( AIAerobaticType command )
	{
		this.command = command;
		prop         = 0;
	}
		
	public AIAerobaticCmd( AIAerobaticType command, float prop )
	{
		this.command = command;
		this.prop    = prop;
	}
	
	public override string ToString()
	{
		return string.Format("[AIAerobaticType: command={0}, prop={1}]", command, prop);
	}
}
