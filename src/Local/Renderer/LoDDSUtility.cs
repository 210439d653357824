namespace Local.Renderer {
	
}
