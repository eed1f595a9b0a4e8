using UnityEngine;

/// <summary>
/// Holds an availability flag and a grid position. They are set only through the setters and
/// default to false and (0,0).
/// </summary>
public class Piese : MonoBehaviour
{
    private bool available;
    private int x;
    private int y;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public bool isAvailable()
    {
        return available;
    }

    public void setAvailable(bool available)
    {
        this.available = available;
    }
    
    public int getX()
    {
        return x;
    } 

    public void setX(int x)
    {
        this.x = x;
    }
    
    public int getY()
    {
        return y;
    }

    public void setY(int y)
    {
        this.y = y;
    }
}
