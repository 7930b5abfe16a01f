/// <summary>
/// Generic wrapper that holds one settable root value of type T.
/// </summary>
public class RootEntity<T>
{	
	public RootEntity(){
		
	}
	
	public T root { get; set;}
	
}
