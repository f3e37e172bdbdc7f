namespace EvlaLio.Games.YLGY
{
    public class Screen_SpeedUpFillAdd: ScreenBase<Screen_SpeedUpFillAdd>
    {

        public UIButton btn_close;
        
        public UIButton btn_add;

        public override void OnInit()
        {
            btn_close.onClick = Hide;
            // Any ad result other than failure refills speedUpFill to 1 and closes the screen. A
            // failed ad leaves it open.
            btn_add.onClick = () => {
                gm.mgr_ad.PlayVideo((evt) =>
                {
                    if (evt != PlayADResultType.failure)
                    {
                        gm.proxy.data.speedUpFill = 1;
                        Hide();
                    }
                });
            };
        }


        public override void OnRelased()
        {
            
        }

        public override void OnShow()
        {
            
        }

        public override void OnHide()
        {
            
        }
    }
}
