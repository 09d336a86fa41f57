/*
 * Drives a gift-shop button in one of two gift kinds. Init sets its sprites and translated label
 * and, while the button is enabled, starts a periodic icon shake and raises the particle
 * renderers' queue. SetButtonUnable disables the button, stops the particles, shows both shadow
 * sprites and halts the shake. The shake is a ping-pong rotation tween that a repeating timer
 * switches on and off, with act holding its current state.
 */
using UnityEngine;

public class GiftShopButton : MonoBehaviour {
	public enum GiftType
	{
		MAPGIFT = 0,
		RICHGIFT = 1,
	}
	public GUIButton m_button;
	public UISprite m_buttonPic;
	public UISprite m_iconPic;
	public UILabel m_label;
	public UISprite m_mapShadow;
	public UISprite m_richShadow;
	public ParticleSystem m_particle;

	private bool act = false;
	private float duration = 0.08f;	

	void Start () {
		
	}
	
	public void Init(GiftType type)
	{
		string buttonPicName = string.Empty;
		string iconName = string.Empty;
		switch(type)
		{
		case GiftType.MAPGIFT:
			buttonPicName = "mapGiftIcon";
			iconName = "valdedor_mapGift_icon";
			break;
		case GiftType.RICHGIFT:
			buttonPicName = "richGiftIcon";
			iconName = "icon_giftbag_LuxuryGiftBag";
			break;
		}
		m_buttonPic.spriteName = buttonPicName;
		m_iconPic.spriteName = iconName;
		m_label.text = string.Format(GUIUtils.GetTermTranslation(type == GiftType.MAPGIFT ? "MAP_GIFTBOX" : "GOLDEN_GIFTBOX"));

		// The shake and queue change only start for an enabled button, so calling SetButtonUnable
		// before Init leaves the icon still.
		if(!m_button.IsDisabled)
		{
			AddRotation(m_iconPic.gameObject);
			setRenderQueue();
		}
	}

	public void SetButtonUnable()
	{
		m_button.IsDisabled = true;
		DisableParticle();
		m_mapShadow.gameObject.SetActive(m_button.IsDisabled);
		m_richShadow.gameObject.SetActive(m_button.IsDisabled);
		StopShake();
	}

	private void StopShake()
	{
		CancelInvoke("ShakeGift");
		if(m_iconPic.GetComponent<TweenRotation>())
		{
			m_iconPic.GetComponent<TweenRotation>().enabled = false;
		}
		m_iconPic.transform.localEulerAngles = Vector3.zero;
	}

	private void AddRotation(GameObject go)
	{
		TweenRotation tween = UITweener.Begin<TweenRotation>(go, duration);
		tween.from = new Vector3(0,0,15);
		tween.to = new Vector3(0,0,-10);
		tween.style = UITweener.Style.PingPong;
		if(duration <= 0f)
		{
			tween.Sample(1f,true);
			tween.enabled = false;
		}
		// Cancelling first keeps a second Init from stacking another repeating timer; ShakeGift
		// then fires after 1.5 s and every 1.5 s after that, flipping the tween on and off.
		CancelInvoke("ShakeGift");
		InvokeRepeating("ShakeGift", 1.5f, 1.5f);
	}

	private void ShakeGift()
	{
		act = !act;
		m_iconPic.GetComponent<TweenRotation>().enabled = act;
		if(!act)
		{
			m_iconPic.transform.localEulerAngles = Vector3.zero;
		}
	}

	public void setRenderQueue(){
		if(m_particle){

			foreach(Renderer render in m_particle.GetComponentsInChildren<Renderer>()){
				if(render != null && render.sharedMaterial != null){
					// sharedMaterial changes the material asset itself, so every renderer using it
					// gets this queue until ResetRenderQueue sets it back to 3000.
					render.sharedMaterial.renderQueue = 3010;
				}				
			}
		}
	}

	public void ResetRenderQueue(){
		if(m_particle){
			foreach(Renderer render in m_particle.GetComponentsInChildren<Renderer>()){
				if(render != null && render.sharedMaterial != null){
					render.sharedMaterial.renderQueue = 3000;
				}
			}
		}
	}

	public void DisableParticle()
	{
		if(m_particle)
		{
			m_particle.Clear();
			m_particle.Stop();
		}
	}	
}
