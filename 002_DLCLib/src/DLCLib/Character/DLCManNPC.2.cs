/*
 * Each call to Activate moves through a fixed run of conversations: conv1 to conv5, then joke6,
 * with a counter going up by one each time. After the sixth, every later call triggers the
 * awardment call and selects "default". The chosen conversation is set before the call is handed
 * to the base NPC activation.
 */
namespace DLCLib.Character
{
  public class DLCManNPC : NPC
  {
    /// <summary>
    /// This starts at 1. Cases 1 to 6 raise it by one, and the default case leaves it at 7.
    /// </summary>
    protected int currentConv = 1;
    public DLCManNPC(string fileName) : base(fileName)
    {
    }

    public override void LoadContent()
    {
      base.LoadContent();
    }

    public override bool Activate()
    {
      switch (currentConv)
      {
        case 1:
          SetCurrentConversation("conv1");
          currentConv++;
          break;
        case 2:
          SetCurrentConversation("conv2");
          currentConv++;
          break;
        case 3:
          SetCurrentConversation("conv3");
          currentConv++;
          break;
        case 4:
          SetCurrentConversation("conv4");
          currentConv++;
          break;
        case 5:
          SetCurrentConversation("conv5");
          currentConv++;
          break;
        case 6:
          SetCurrentConversation("joke6");
          currentConv++;
          break;
        // currentConv stays at 7 from here on, so the awardment call runs again on every later
        // activation.
        default:
          Awardments.AwardmentUtil.AwardDLCManAwardment();
          SetCurrentConversation("default");
          break;
      }

      return base.Activate();
    }
  }
}
