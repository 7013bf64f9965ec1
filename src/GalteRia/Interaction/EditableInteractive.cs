/*
 * Opens an editor handle for this object and closes it again. StartEditorInteraction disables the
 * colliders on this GameObject, clones the Editor template and passes UseObjectOriginAsCenter to
 * the clone. It then starts the clone with this object and the actor pose. StopEditorInteraction
 * stops and destroys that clone and re-enables the cached colliders, so it must follow a start.
 */
using GalteRia.Common.Scripts;
using UnityEngine;


namespace GalteRia.Interaction
{
    public class EditableInteractive : InteractiveBase
{
        private Collider[] allCollider;
        private EditableInteractiveHandleController editor;

        [Tooltip("True: Editor opens in the objects origin otherwise at ActorPosition")]
        public bool UseObjectOriginAsCenter = true;
        public EditableInteractiveHandleController Editor;

        protected virtual void Start()
        {
            base.Start();
        }

        public override InteractiveType InteractiveType => InteractiveType.Editable;

        public override void StartEditorInteraction(Vector3 actorPosition, Quaternion actorRotation)
        {
            base.StartEditorInteraction(actorPosition, actorRotation);

            // Colliders are cached here so the stop step restores exactly these. While they are
            // disabled, physics queries and contacts skip them.
            allCollider = gameObject.GetComponents<Collider>();
            foreach (Collider collider in allCollider)
            {
                collider.enabled = false;
            }

            GameObject editorModel = Editor.gameObject;
            // The template is activated before it is copied so the instance starts active; the
            // template is deactivated again afterwards.
            editorModel.SetActive(true);
            GameObject editorInstance = Instantiate(editorModel);
            editorModel.SetActive(false);
            editor = editorInstance.GetComponent<EditableInteractiveHandleController>();
            editor.UseObjectOriginAsCenter = UseObjectOriginAsCenter;
            editor.StartEditorInteraction(this, actorPosition, actorRotation);        
        }

        public override void StopEditorInteraction()
        {
            base.StopEditorInteraction();
            editor.StopEditorInteraction();
            // Only the clone is destroyed; the template stays inactive for the next start.
            Destroy(editor.gameObject);
            foreach (Collider collider in allCollider)
            {
                collider.enabled = true;
            }
        }

        public override void Interact(Vector3 actorPosition, Quaternion rotation)
        {
        }
    }
}
