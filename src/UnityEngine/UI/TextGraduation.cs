/*
 * Recolours UI text with a vertical two-colour gradient. ModifyMesh passes the mesh to
 * ModifyVertices when the component is active. That method gives the first two vertices of each
 * four-vertex quad TopColor and the other two BottomColor, shifted by Offset.
 */
namespace UnityEngine.UI {
	//今回のテキスト用にカスタムしたグラデーション
    //（縦グラデーション）
	[AddComponentMenu("UI/Effects/Custom/Gradient", 14)]
	public class TextGraduation : BaseMeshEffect
	{
		[SerializeField]
		[Range(-1.5f, 1.5f)]
        //グラデーションの間仕切り調整
		public float Offset = 0f;
		
		[SerializeField]
        //上色
		public Color32 TopColor = Color.white;
		
		[SerializeField]
        //下色
		public Color32 BottomColor = Color.black;

		protected TextGraduation()
		{
		}

		/// <summary>
		/// 頂点情報更新
		/// </summary>
		private void ModifyVertices(VertexHelper vh)
		{
			UIVertex _vertex = new UIVertex();
            //三色目以降のグラデーション
			int count = 0;
            //blockの大きさ
            float prop;
            
			for (var i = 0; i < vh.currentVertCount; i++)
			{
                //座標取得
                vh.PopulateUIVertex(ref _vertex,i);
                //グラデーションする文字判定（今後テキストのブロック分けしてカラーもちたい時ように残している。毎フレームでやる処理ではない為処理負荷は然程大きくはない
                if(count == 0)prop =1;
                // 上辺は頂点0と1（TL,TR,BR,BLの順）
                else if(count == 1)prop = 1;
                else prop = 0;
                // count cycles 0, 1, 2, 3, so the pattern restarts with each quad of four
                // consecutive vertices.
                count= count+1>=4?0:count+1;

                // Color32.Lerp clamps t to 0..1. With Offset 0.5, top vertices stay TopColor (1.5
                // clamps to 1) and bottom ones become an even mix.
                _vertex.color = Color32.Lerp(BottomColor, TopColor, prop + Offset);
                vh.SetUIVertex(_vertex,i);
			}
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
			{
				return;
			}

			ModifyVertices(vh);
		}
	}
}
